/*
 * Reads one Microsoft Project file's tasks into lookup tables and turns each task's Successors
 * text into a directed graph keyed by task unique ID. Alongside the graph it keeps a link type and
 * lag for each predecessor/successor pair, and it can invert the graph into predecessor lists.
 * buildData must run first, because it creates the summary, duration, slack, task and link tables
 * that buildSuccessors fills and reads. buildPredecessors then inverts the successor map that
 * buildSuccessors stored. Separately, bufferedWriteLine and bufferedReadLine form a line queue
 * kept on disk in numbered files named after the random job number, with the reader following the
 * writer from file to file and deleting each file it finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Microsoft.Office.Interop.MSProject;
using System.Windows;
using System.Windows.Forms;
using System.IO;

namespace GALDEVIO.Tools
{
    /// <summary>
    /// Holds state for one project and one job number; the Dictionary.Add calls in buildData and
    /// buildSuccessors throw if a table is refilled without first being recreated.
    /// </summary>
    class ToolUtils
    {
        /// <summary>
        /// Stays null when LaunchProject returns null, in which case buildData and buildSuccessors
        /// throw on first use.
        /// </summary>
        Project project;
        /// <summary>
        /// Counts the tasks given an entry in the successor map, including tasks with no
        /// successors; reset at the start of each buildSuccessors call.
        /// </summary>
        int totalNodes;

        // key-value = predecessor UniqueID-list of successor UniqueIDs
        Dictionary<string, List<string>> successors;

        // key-value = successor UniqueID-list of predecessor UniqueIDs
        Dictionary<string, List<string>> predecessors;

        // for external file buffer
        int maxFileSize = 1000000000;
        /// <summary>
        /// Drawn once per instance from 100000 to 999999 and used in every queue file name, so two
        /// instances sharing appDataFolder collide only if they draw the same number.
        /// </summary>
        int jobNumber;
        /// <summary>
        /// Counts writes since the last file-size check; see bufferedWriteLine for the check
        /// interval.
        /// </summary>
        long numWrites;
        TextReader reader;
        /// <summary>
        /// Index of the file being read; it only grows, by one for each file the reader finishes.
        /// </summary>
        int readerNumber;
        string readerFilename;
        TextWriter writer;
        /// <summary>
        /// Index the writer will give its next file; it is incremented as each file is created, so
        /// it runs one ahead of readerNumber while both use the same file.
        /// </summary>
        int writerNumber;
        string writerFilename;
        string appDataFolder = "";

        // data structures
        bool excludeSummaries;
        /// <summary>
        /// Unique IDs, as strings, of summary tasks; isSummary searches this list linearly.
        /// </summary>
        ArrayList summaries;
        Dictionary<string, int> durations;
        Dictionary<string, Task> tasks;
        Dictionary<string, int> slackOf;
        /// <summary>
        /// Keyed "predUid/succUid" and filled by buildSuccessors, so lookups made before it runs
        /// find nothing; linkLagTable uses the same keys.
        /// </summary>
        Dictionary<string, string> linkTypeTable;
        Dictionary<string, int> linkLagTable;

        /// <summary>
        /// Attaches to the active project of the application returned by PCUtil.LaunchProject; the
        /// random job number keeps this instance's queue files apart from other jobs'.
        /// </summary>
        public ToolUtils(bool excludeSummaries, string appDataFolder)
        {
            pculib.PCUtil u = new pculib.PCUtil();
            Microsoft.Office.Interop.MSProject.Application app = u.LaunchProject();
            if (app != null)
            {
                project = app.ActiveProject;
            }
            this.excludeSummaries = excludeSummaries;
            this.appDataFolder = appDataFolder;
            Random generator = new Random();
            jobNumber = generator.Next(100000, 999999);
        }

        public int TotalNodes
        {
            get
            {
                return totalNodes;
            }
        }

        public int JobNumber
        {
            get
            {
                return jobNumber;
            }
        }

        // collect the tasks and associated data from the project
        public void buildData()
        {
            Tasks tasks = project.Tasks;

            summaries = new ArrayList();
            durations = new Dictionary<string, int>();
            this.tasks = new Dictionary<string, Task>();
            slackOf = new Dictionary<string, int>();
            linkTypeTable = new Dictionary<string, string>();
            linkLagTable = new Dictionary<string, int>();
            // Null entries and rows with a non-empty Subproject (inserted projects) are skipped;
            // Add throws if two kept tasks share a unique ID.
            foreach (Task task in tasks)
            {
                if (task != null && task.Subproject.Length <= 0)
                {
                    string id = task.UniqueID.ToString();
                    if ((bool)task.Summary)
                    {
                        summaries.Add(id);
                    }
                    durations.Add(id, (int)task.Duration);
                    this.tasks.Add(id, task);
                    slackOf.Add(id, (int)task.TotalSlack);
                }
            }
        }

        public bool isSummary(string uid)
        {
            return summaries.Contains(uid);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an ID that buildData did not record, such as a
        /// subproject row; slack and task behave the same way.
        /// </summary>
        public int duration(string uid)
        {
            return durations[uid];
        }

        public int slack(string uid)
        {
            return slackOf[uid];
        }

        public Task task(string uid)
        {
            return tasks[uid];
        }

        public string linkType(string pred, string succ)
        {
            string key = pred + "/" + succ;
            if (linkTypeTable.ContainsKey(key))
            {
                return linkTypeTable[key];
            }
            return "";
        }

        /// <summary>
        /// Returns 0 for a pair with no recorded link, so an unlinked pair and a zero lag look
        /// alike to callers.
        /// </summary>
        public int linkLag(string pred, string succ)
        {
            string key = pred + "/" + succ;
            if (linkLagTable.ContainsKey(key))
            {
                return linkLagTable[key];
            }
            return 0;
        }

        // go through tasks, gather successor lists, and determine rank within precedence diagram
        public Dictionary<string, List<string>> buildSuccessors()
        {
            totalNodes = 0;
            // Successor tags are matched against these keys, which pair the project name with the
            // task's ID rather than its unique ID. External tasks are left out, so links to them
            // find no entry and are dropped.
            Dictionary<string, string> table = new Dictionary<string, string>();
            successors = new Dictionary<string, List<string>>();
            Tasks tasks = project.Tasks;

            // add table of task unique IDs keyed on project name and task ID
            foreach (Task task in tasks)
            {
                if (task != null && task.Subproject.Length <= 0)
                {
                    if (!(bool)task.ExternalTask)
                    {
                        table.Add(task.Project + "\\" + task.ID, task.UniqueID.ToString());
                    }
                }
            }

            // build successors and predecessors graphs
            foreach (Task task in tasks)
            {
                if (task != null && task.Subproject.Length <= 0)
                {
                    // When excludeSummaries is set, summary tasks get no entry at all, and links
                    // into them are left out of every list.
                    if (!excludeSummaries || (bool)task.Summary != true)
                    {
                        List<string> list = new List<string>();
                        if (task.Successors.Length > 0)
                        {
                            char[] comma = new char[1];
                            comma[0] = ',';
                            // Each comma-separated tag carries a target ID, an optional path, an
                            // optional link type and an optional signed lag, e.g. "12SS+2 days";
                            // the three helpers parse the tag independently.
                            string[] tags = task.Successors.Split(comma);
                            foreach (string tag in tags)
                            {
                                string type = getLinkType(tag);
                                int lag = getLinkLag(tag);
                                string succKey = trimDep(tag);
                                
                                // handle two different forms of this tag
                                if (!succKey.Contains("\\"))
                                {
                                    succKey = task.Project + "\\" + succKey;
                                }
                                else if (tag.Contains("\\"))
                                {
                                    succKey = convertSuccessor(succKey);
                                }

                                // if the tag is indeed in the lookup table
                                if (table.ContainsKey(succKey) && !list.Contains(table[succKey]))
                                {
                                    string succ = table[succKey];
                                    // Type and lag are recorded even when the successor is a
                                    // summary left out of the list. Add throws if the same
                                    // pred/succ key is already present, which is why buildData
                                    // must recreate these tables before each run.
                                    linkTypeTable.Add(task.UniqueID.ToString() + "/" + succ, type);
                                    linkLagTable.Add(task.UniqueID.ToString() + "/" + succ, lag);
                                    if (!excludeSummaries || !isSummary(succ))
                                    {
                                        list.Add(table[succKey]);
                                    }
                                }
                            }
                        }
                        // Every kept task gets a key, even with an empty list, so successors.Keys
                        // is the full node set counted by totalNodes.
                        successors.Add(task.UniqueID.ToString(), list);
                        totalNodes++;
                    }
                }
            }
            return successors;
        }
        /// <summary>
        /// Strips the link type and lag, keeping everything up to the last digit of the ID, path
        /// included. For example, "C:\p\sub.mpp\12FS+2 days" stops before '+', backs over "S" and
        /// "F", and returns "C:\p\sub.mpp\12". The sign search starts after the last backslash, so
        /// a '-' in the path is ignored; a '-' found after the start replaces the end set by '+'.
        /// </summary>
        private static string trimDep(string tag)
        {
            int start = 0;
            int slash = tag.LastIndexOf('\\');
            if (slash >= 0)
            {
                start = slash + 1;
            }

            int end = tag.Length - 1;
            int plus = tag.IndexOf('+', start);
            if (plus >= 0)
            {
                end = plus - 1;
            }
            int minus = tag.IndexOf('-', start);
            if (minus >= 0)
            {
                end = minus - 1;
            }

            while (!Char.IsNumber(tag[end]))
            {
                end--;
            }

            return tag.Substring(0, end + 1);
        }
        /// <summary>
        /// Finds the same end position as trimDep. A digit there means no type letters follow the
        /// ID, which is reported as "FS"; otherwise the two characters ending there are the type,
        /// e.g. "12SS+1 day" gives "SS".
        /// </summary>
        private static string getLinkType(string tag)
        {
            int start = 0;
            int slash = tag.LastIndexOf('\\');
            if (slash >= 0)
            {
                start = slash + 1;
            }

            int end = tag.Length - 1;
            int plus = tag.IndexOf('+', start);
            if (plus >= 0)
            {
                end = plus - 1;
            }
            int minus = tag.IndexOf('-', start);
            if (minus >= 0)
            {
                end = minus - 1;
            }

            if (Char.IsNumber(tag[end]))
            {
                return "FS";
            }

            return tag.Substring(end - 1, 2);
        }
        /// <summary>
        /// Converts the lag to minutes using 60 per hour, 480 per day and 2400 per week, e.g. "+3
        /// hrs" gives 180 and "+1.5 days" 720. An unknown unit, a lag with no space before its unit
        /// (such as "+50%") or an unparsable number gives 0.
        /// </summary>
        private static int getLinkLag(string tag)
        {
            int start = 0;
            int slash = tag.LastIndexOf('\\');
            if (slash >= 0)
            {
                start = slash + 1;
            }

            // start moves onto the sign so that the parsed number keeps it: "12FF-2 days" yields
            // num "-2" and unit "days", giving -960.
            int plus = tag.IndexOf('+', start);
            if (plus >= 0)
            {
                start = plus;
            }
            int minus = tag.IndexOf('-', start);
            if (minus >= 0)
            {
                start = minus;
            }
            if (plus < 0 && minus < 0)
            {
                return 0;
            }

            tag = tag.Substring(start);
            int space = tag.IndexOf(' ');
            if (space < 0)
            {
                return 0;
            }
            string num = tag.Substring(0, space);
            string unit = tag.Substring(space + 1);

            int mult = 0;
            switch (unit)
            {
                case "hr":
                case "hrs":
                    mult = 60;
                    break;
                case "min":
                case "mins":
                    mult = 1;
                    break;
                case "day":
                case "days":
                    mult = 480;
                    break;
                case "wk":
                case "wks":
                    mult = 2400;
                    break;
            }

            // A parse failure leaves result at 0; double.Parse follows the current culture, so the
            // decimal separator in the tag must match it.
            double result = 0;
            try
            {
                result = double.Parse(num);
            }
            catch (Exception)
            {
            }
            return (int)Math.Round(result * mult);
        }
        /// <summary>
        /// Keeps the file name less its ".mpp" extension, if it has one, and the ID:
        /// "C:\\x\\sub.mpp\\5" becomes "sub\\5".
        /// </summary>
        private static string convertSuccessor(string tag)
        {
            char[] divider = new char[1];
            divider[0] = '\\';

            string[] parts = tag.Split(divider);
            int n = parts.Length;
            // Needs at least one backslash in the tag; the caller passes only keys that contain
            // one.
            string last = parts[n - 2];
            string name = last.EndsWith(".mpp", StringComparison.OrdinalIgnoreCase) ? last.Substring(0, last.Length - 4) : last;
            return name + '\\' + parts[n - 1];
        }

        // use the successors as a source key-value graph and build the predecessors
        public Dictionary<string, List<string>> buildPredecessors()
        {
            // Must follow buildSuccessors. Tasks that no task precedes get no key, so lookups need
            // ContainsKey. Each list is ordered by the enumeration order of the successor map.
            predecessors = new Dictionary<string, List<string>>();
            foreach (string pred in successors.Keys)
            {
                List<string> succs = successors[pred];
                foreach (string succ in succs)
                {
                    if (predecessors.ContainsKey(succ))
                    {
                        List<string> preds = predecessors[succ];
                        preds.Add(pred);
                    }
                    else
                    {
                        List<string> preds = new List<string>();
                        preds.Add(pred);
                        predecessors.Add(succ, preds);
                    }
                }
            }
            return predecessors;
        }

        /// <summary>
        /// Appends a line to the current queue file and flushes it at once, so the reader sharing
        /// the file sees it. The first write, or the first after the reader has drained the queue,
        /// opens a new file and points the reader at its start; reader and writer then share that
        /// file until the writer rolls over.
        /// </summary>
        public void bufferedWriteLine(string str)
        {
            if (writer == null)
            {
                writerFilename = appDataFolder + "\\job-" + jobNumber + "-" + writerNumber++ + ".dat";
                writer = new StreamWriter(writerFilename);

                readerFilename = writerFilename;
                FileStream stream = new FileStream(readerFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                reader = new StreamReader(stream);
            }

            // The post-increment compares the old count, so the size check runs on the 1,000,001st
            // call and then every 1,000,001 calls. Only when the file exceeds maxFileSize does the
            // writer move to the next numbered file, leaving the reader on the older one.
            if (numWrites++ == 1000000)
            {
                FileInfo info = new FileInfo(writerFilename);
                long size = info.Length;
                if (size > maxFileSize)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                    GC.Collect();

                    writerFilename = appDataFolder + "\\job-" + jobNumber + "-" + writerNumber++ + ".dat";
                    writer = new StreamWriter(writerFilename);
                }
                numWrites = 0;
            }

            writer.WriteLine(str);
            writer.Flush();
        }

        /// <summary>
        /// Returns lines in write order across files, or null once every written line has been
        /// read. When no reader exists it opens the same writer/reader pair as a first write, so a
        /// read on an empty queue just creates and deletes one empty file.
        /// </summary>
        public string bufferedReadLine()
        {
            if (reader == null)
            {
                writerFilename = appDataFolder + "\\job-" + jobNumber + "-" + writerNumber++ + ".dat";
                writer = new StreamWriter(writerFilename);

                readerFilename = writerFilename;
                FileStream stream = new FileStream(readerFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                reader = new StreamReader(stream);
            }

            string result = reader.ReadLine();
            // End of file. If the writer is on this same file, the reader has caught up: both are
            // closed so File.Delete can remove the file, the next name does not exist yet, null is
            // returned, and the next write starts that file.
            if (result == null)
            {
                if (writerFilename == readerFilename)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                    GC.Collect();
                }

                reader.Close();
                reader.Dispose();
                reader = null;
                GC.Collect();

                File.Delete(readerFilename);
                readerFilename = appDataFolder + "\\job-" + jobNumber + "-" + ++readerNumber + ".dat";
                if (File.Exists(readerFilename))
                {
                    FileStream stream = new FileStream(readerFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    reader = new StreamReader(stream);
                    // Reads the first line of the next file; if that file is still empty this
                    // returns null without moving on.
                    result = reader.ReadLine();
                }
                else
                {
                    return null;
                }
            }
            return result;
        }
    }
}
