/*
 * Turns each task's comma-separated Successors text into dependency maps keyed by task UniqueID.
 * An entry such as 12FF+2 days names a task ID, an optional link type and an optional lag. Nothing
 * is parsed until Successors or Predecessors is first read. BuildSuccessors then fills the
 * successor map, the link-type table and the lag table in one pass, and BuildPredecessors inverts
 * the successor map, building it first if needed. Both maps are cached, so later changes to the
 * task list are not reflected. Until one of them is read, TaskLinkTypes is empty and
 * getTaskRelationship returns NoLink.
 */
using System;
using System.Collections.Generic;

namespace GALDEVIOCommon
{
    public class TaskDependencyHelper
    {
        /// <summary>
        /// Lag per link, keyed fromUID/toUID and expressed in minutes. Hour lags are multiplied by
        /// 60 and day lags by dayDuration, which therefore acts as minutes per day.
        /// </summary>
        private Dictionary<String, double> linkLagTable;
        private Dictionary<String, List<String>> successors;
        /// <summary>
        /// Every non-null, non-subproject task gets a key, with an empty list if none of its
        /// successors resolve.
        /// </summary>
        public Dictionary<String, List<String>> Successors
        {
            get
            {
                if (successors == null)
                {
                    BuildSuccessors();
                }
                return successors;
            }
        }

        private Dictionary<String, List<String>> predecessors;
        /// <summary>
        /// Keys exist only for tasks that some task lists as a successor, so indexing a task with
        /// no predecessors throws KeyNotFoundException.
        /// </summary>
        public Dictionary<String, List<String>> Predecessors
        {
            get
            {
                if (predecessors == null)
                {
                    BuildPredecessors();
                }
                return predecessors;
            }
        }

        private Dictionary<String, TaskRelationship> taskLinkTypes;
        /// <summary>
        /// Created empty on demand and filled only as a side effect of BuildSuccessors.
        /// </summary>
        public Dictionary<String, TaskRelationship> TaskLinkTypes
        {
            get
            {
                if (taskLinkTypes == null)
                {
                    taskLinkTypes = new Dictionary<String, TaskRelationship>();
                }
                return taskLinkTypes;
            }
        }

        private List<IBelrovelTask> tasks;
        private double dayDuration;

        /// <summary>
        /// Keeps a reference to the caller's list; no parsing happens until a map is read.
        /// </summary>
        public TaskDependencyHelper(List<IBelrovelTask> tasks, double dayDuration)
        {
            this.tasks = tasks;
            this.dayDuration = dayDuration;
            linkLagTable = new Dictionary<String, double>();

        }
        private void BuildSuccessors()
        {
            // Lookup from Project\ID text to UniqueID. Null, subproject and external tasks are
            // left out, so links to them are dropped, and when two tasks share a Project\ID the
            // first one wins.
            Dictionary<String, String> projectTaskIDToUniqueID = new Dictionary<string, string>();
            successors = new Dictionary<String, List<string>>();

            //first build a dictionary of projecttaskID vs. unique id.
            foreach (IBelrovelTask aTask in tasks)
            {
                if (aTask != null && aTask.Subproject.Length <= 0 && !aTask.ExternalTask)
                {
                    if (!projectTaskIDToUniqueID.ContainsKey(aTask.Project + "\\" + aTask.ID))
                    {
                        projectTaskIDToUniqueID.Add(aTask.Project + "\\" + aTask.ID, aTask.UniqueID.ToString());
                    }
                }
            }

            // This pass skips null and subproject tasks but not external ones, so external tasks
            // get successor entries even though they are never link targets.
            foreach (IBelrovelTask aTask in tasks)
            {
                if (aTask != null && aTask.Subproject.Length <= 0)
                {
                    List<String> taskSuccessors = new List<string>();

                    if (aTask.Successors.Length > 0)
                    {
                        char[] split = { ',' };
                        // Entries are not trimmed, so a space after a comma becomes part of the ID
                        // and that link is not found.
                        String[] succArray = aTask.Successors.Split(split);
                        foreach (String dep in succArray)
                        {
                            // Text other than the four two-letter codes becomes NoLink, and the
                            // link is still recorded if its target resolves.
                            String RelType = getLinkType(dep);
                            TaskRelationship relation;
                            switch (RelType)
                            {
                                case "FS":
                                    relation = TaskRelationship.FinishToStart;
                                    break;
                                case "FF":
                                    relation = TaskRelationship.FinishToFinish;
                                    break;
                                case "SS":
                                    relation = TaskRelationship.StartToStart;
                                    break;
                                case "SF":
                                    relation = TaskRelationship.StartToFinish;
                                    break;
                                default:
                                    relation = TaskRelationship.NoLink;
                                    break;
                            }
                            bool percent = false;
                            double lag = getLinkLag(dep, out percent);
                            // A percentage is taken of this (predecessor) task's Duration: 50% of
                            // a Duration of 480 gives 240.
                            if (percent)
                            {
                                lag = aTask.Duration * (lag / 100.0);
                            }
                            String succTag = trimDep(dep);
                            // A bare ID such as 12 is qualified as Project\12 to match the lookup
                            // keys built above.
                            if (!succTag.Contains("\\"))
                            {
                                //If no project in the name, add on the current project name
                                succTag = aTask.Project + "\\" + succTag;
                            }
                            else
                            {
                                //If there is a project in the name, then format it as project\taskid (instead of project.mpp\taskid)
                                if (dep.Contains("\\"))
                                {
                                    // dep contains a backslash whenever succTag does, because
                                    // trimDep keeps the prefix.
                                    succTag = ConvertSuccessor(succTag);
                                }
                            }
                            // Unresolved targets are dropped silently. A repeated target from the
                            // same task is ignored, keeping the first entry's type and lag, which
                            // also keeps the two Add calls from meeting a duplicate key.
                            if (projectTaskIDToUniqueID.ContainsKey(succTag))
                            {
                                if (!taskSuccessors.Contains(projectTaskIDToUniqueID[succTag]))
                                {
                                    this.TaskLinkTypes.Add(aTask.UniqueID.ToString() + "/" + projectTaskIDToUniqueID[succTag], relation);
                                    linkLagTable.Add(aTask.UniqueID.ToString() + "/" + projectTaskIDToUniqueID[succTag], lag);
                                    taskSuccessors.Add(projectTaskIDToUniqueID[succTag]);
                                }
                            }
                        }
                    }
                    // Add throws ArgumentException if two tasks in the list share a UniqueID.
                    successors.Add(aTask.UniqueID, taskSuccessors);
                }
            }

        }
        /// <summary>
        /// Get the TaskRelationship between two tasks. Used for link pruning.
        /// </summary>
        /// <param name="fromUID">The UID of the originator.</param>
        /// <param name="toUID">The UID of the successor</param>
        /// <returns>TaskRelationship type. NoLink is if the link key is not found.</returns>
        public TaskRelationship getTaskRelationship(string fromUID, string toUID)
        {
            // Same fromUID/toUID key format that BuildSuccessors writes.
            string keyCode = fromUID + "/" + toUID;
            if (this.TaskLinkTypes.ContainsKey(keyCode))
            {
                return this.TaskLinkTypes[keyCode];
            }
            return TaskRelationship.NoLink;
        }
        /// <summary>
        /// Method to convert a tag (Project.MPP or Project) plus TaskID object to the Project\TaskID required by MS Project internals
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static string ConvertSuccessor(string tag)
        {
            //Account for Project, Project.MPP or directory
            char[] separators = { '\\' };
            // Example: C:\Plans\Other.MPP\12 gives Other.MPP and 12 as the last two parts. The
            // extension is removed case-insensitively, giving Other\12. With no backslash,
            // partCount - 2 would be negative.
            String[] parts = tag.Split(separators);
            int partCount = parts.Length;
            String projectFile = parts[partCount - 2];
            String projectName = projectFile.EndsWith(".mpp", StringComparison.OrdinalIgnoreCase) ? projectFile.Substring(0, projectFile.Length - 4) : projectFile;
            return projectName + "\\" + parts[partCount - 1];      
        }

        private void BuildPredecessors()
        {
            // Each successor edge adds the predecessor's UID to the target's list, creating that
            // list on its first edge; list order follows enumeration of the successor map.
            predecessors = new Dictionary<string, List<string>>();
            if (successors == null)
            {
                BuildSuccessors();
            }

            foreach (String taskUID in successors.Keys)
            {
                List<String> mySuccessors = successors[taskUID];
                foreach (String aSuccessor in mySuccessors)
                {
                    if (predecessors.ContainsKey(aSuccessor))
                    {
                        List<String> preds = predecessors[aSuccessor];
                        preds.Add(taskUID);
                    }
                    else
                    {
                        List<String> preds = new List<String>();
                        preds.Add(taskUID);
                        predecessors.Add(aSuccessor, preds);
                    }

                }
            }

        }

        /// <summary>
        /// extracts the link type from a successor (or predecessor) string
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static String getLinkType(String tag)
        {
            //start at the last position of the fileseparator
            int start = 0;
            // Only text after the last backslash is searched for a lag sign, so a '-' in a project
            // path does not count.
            int endTagIndex = tag.Length - 1;
            int lastBackslash = tag.LastIndexOf('\\');
            if (lastBackslash >= 0)
            {
                //set the start at the last occurance of a separator
                start = lastBackslash + 1;
            }

            int linkIndex = tag.IndexOf('+', start);
            if (linkIndex >= 0)
            {
                endTagIndex = linkIndex - 1;
            }
            // If both signs follow the start, the '-' position replaces the one set by '+'.
            linkIndex = tag.IndexOf('-', start);
            if (linkIndex >= 0)
            {
                endTagIndex = linkIndex - 1;
            }
            // In 12FF+2 days the character before '+' is F, so the two characters before it, FF,
            // are returned. For 12 or 12+3 hrs a digit ends the ID, so the link is FS. An empty
            // entry makes endTagIndex -1 and the indexer throws.
            if (Char.IsNumber(tag[endTagIndex]))
            {
                //then it is a FS
                return "FS";
            }

            return tag.Substring(endTagIndex - 1, 2);
        }

        /// <summary>
        /// extracts the link lag tag (ex. "+10%" or "-3 day") from a successor (or predecessor) string
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="percent"></param>
        /// <returns></returns>
        private double getLinkLag(String tag, out bool percent)
        {
            int start = 0;
            percent = false;
            int lastSlash = tag.LastIndexOf('\\');
            if (lastSlash >= 0)
            {
                start = lastSlash + 1;
            }
            // Unlike getLinkType, the '-' search starts at the '+' when one exists, so a minus
            // counts only after it.
            int plusTagIndex = tag.IndexOf('+', start);
            if (plusTagIndex >= 0)
            {
                start = plusTagIndex;
            }
            int minusTagIndex = tag.IndexOf('-', start);
            if (minusTagIndex >= 0)
            {
                start = minusTagIndex;
            }

            if (plusTagIndex < 0 && minusTagIndex < 0)
            {
                //no link lag
                return 0.0;
            }
            // The lag text keeps its sign, e.g. +2 days or -3 hrs, so a negative lag parses as a
            // negative number.
            tag = tag.Substring(start);
            
            int spaceIndex = tag.IndexOf(' ');
            int percentIndex = tag.IndexOf('%');

            String sNumber = "";
            String sUnits = "";
            // A space separates number from units; without one, a '%' marks a percentage and is
            // kept as the unit. Text with neither, such as +2d, leaves both empty and yields 0.
            if (spaceIndex > -1)
            {
                sNumber = tag.Substring(0, spaceIndex);
                sUnits = tag.Substring(spaceIndex + 1);
            }
            else if (percentIndex > -1)
            {
                sNumber = tag.Substring(0, percentIndex);
                sUnits = tag.Substring(percentIndex);
                percent = true;
            }
            double convert = 0.0;

            // Factors convert to minutes: 2 hrs gives 120 and 1 wk gives five times dayDuration;
            // any unit not listed gives factor 0 and so a lag of 0.
            switch (sUnits)
            {
                case "hr":
                case "hrs":
                    {
                        convert = 60.0;
                        break;
                    }
                case "min":
                case "mins":
                    {
                        convert = 1.0;
                        break;
                    }
                case "day":
                case "days":
                    {
                        convert = this.dayDuration;
                        break;
                    }
                case "wk":
                case "wks":
                    {
                        convert = this.dayDuration * 5.0;
                        break;
                    }
                case "%":
                    {
                        convert = 1.0;
                        break;
                    }
                default:
                    {
                        convert = 0.0;
                        break;
                    }
            }
            double number = 0.0;
            // A number that fails to parse leaves 0 instead of throwing; double.Parse uses the
            // current culture's decimal separator.
            try
            {
                number = double.Parse(sNumber);
            }
            catch (Exception)
            {
            }

            // Example: +2 days with dayDuration 480 returns 960, while +50% returns 50 with
            // percent set and is scaled by the caller.
            return number * convert;


        }

        /// <summary>
        /// extracts just the id tag from a dependency tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static String trimDep(String tag)
        {
            int start = 0;
            int lastBackslash = tag.LastIndexOf('\\');
            if (lastBackslash >= 0)
            {
                start = lastBackslash + 1;
            }

            int end = tag.Length - 1;
            int plusIndex = tag.IndexOf('+', start);
            if (plusIndex >= 0)
            {
                end = plusIndex - 1;
            }
            int minusIndex = tag.IndexOf('-', start);
            if (minusIndex >= 0)
            {
                end = minusIndex - 1;
            }
            // Steps back over link-type letters to the last digit, so 12FF+2 days returns 12.
            // Other.mpp\12SS returns Other.mpp\12 because the prefix before the last backslash is
            // kept. With no digit at all, end drops below zero and the indexer throws.
            while (!Char.IsNumber(tag[end]))
            {
                end--;
            }
            return tag.Substring(0, end + 1);
        }
    }
}
