using System;
using System.Collections.Generic;
using System.Globalization;
using MSProject = Microsoft.Office.Interop.MSProject;
using GALDEVIOInternal;

namespace GALDEVIO.Tools.criticalpath
{
    /// <summary>
    /// Traces the longest path (Trace Tool) through the task links of the active project: every
    /// path of linked tasks that start on or after the start date and finish on or before the end
    /// (or the end task) is followed from its first task to its last, and the paths whose length
    /// is the greatest are kept. Summary tasks are not part of any path.
    /// </summary>
    class CriticalPath
    {
        MSProject.Project project;
        string applicationFolder;
        ExtendedBackgroundWorker worker;
        ToolUtils toolUtils;
        Dictionary<string, List<string>> successors;
        Dictionary<string, List<string>> predecessors;

        // tasks inside the start and end dates, and the tasks a path must end at
        List<string> inRange;
        List<string> finishNodes;

        List<List<string>> criticalPaths = new List<List<string>>();
        long totalPaths;
        int longestLength = -1;
        int totalProcessCount;

        public CriticalPath(MSProject.Project project, string applicationFolder, ExtendedBackgroundWorker worker)
        {
            this.project = project;
            this.applicationFolder = applicationFolder;
            this.worker = worker;
        }

        /// <summary>
        /// The number of paths tied for the longest path.
        /// </summary>
        public long TotalPaths
        {
            get { return totalPaths; }
        }

        /// <summary>
        /// The paths tied for the longest path, each a list of task unique IDs from its first task
        /// to its last.
        /// </summary>
        public List<List<string>> CriticalPaths
        {
            get { return criticalPaths; }
        }

        /// <summary>
        /// The length of the longest path, from the start of its first task to the finish of its
        /// last, in working days of the project's hours per day.
        /// </summary>
        public float LongestPathLengthInDays
        {
            get
            {
                if (longestLength < 0 || project.HoursPerDay == 0)
                    return 0;
                return (float)(longestLength / (60 * project.HoursPerDay));
            }
        }

        /// <summary>
        /// The number of first tasks the paths are traced from; progress reports count down the
        /// ones still to trace.
        /// </summary>
        public int TotalProcessCount
        {
            get { return totalProcessCount; }
        }

        /// <summary>
        /// Trace to the tasks that finish on or before the end date and have no successor that
        /// does. Returns the number of these finish tasks.
        /// </summary>
        public int calculatePath(DateTime start, DateTime end)
        {
            buildTables(start, end);
            finishNodes = new List<string>();
            foreach (string uid in inRange)
            {
                if (!successors[uid].Exists(s => inRange.Contains(s)))
                    finishNodes.Add(uid);
            }
            trace();
            return finishNodes.Count;
        }

        /// <summary>
        /// Trace to the given task. Returns the number of finish tasks: 1, or 0 when the task is
        /// not inside the dates (or is a summary task).
        /// </summary>
        public int calculatePath(DateTime start, MSProject.Task endTask)
        {
            buildTables(start, ProjectUtils.ParseProjectDate(endTask.Finish));
            finishNodes = new List<string>();
            string endUid = endTask.UniqueID.ToString();
            if (inRange.Contains(endUid))
                finishNodes.Add(endUid);
            trace();
            return finishNodes.Count;
        }

        /// <summary>
        /// The Project tasks of a path, in path order.
        /// </summary>
        public List<MSProject.Task> taskListFromPath(List<string> uids)
        {
            List<MSProject.Task> list = new List<MSProject.Task>();
            foreach (string uid in uids)
            {
                list.Add(toolUtils.task(uid));
            }
            return list;
        }

        private void buildTables(DateTime start, DateTime end)
        {
            criticalPaths = new List<List<string>>();
            totalPaths = 0;
            longestLength = -1;

            toolUtils = new ToolUtils(true, applicationFolder);
            toolUtils.buildData();
            successors = toolUtils.buildSuccessors();
            predecessors = toolUtils.buildPredecessors();

            inRange = new List<string>();
            foreach (string uid in successors.Keys)
            {
                MSProject.Task task = toolUtils.task(uid);
                if (ProjectUtils.ParseProjectDate(task.Start) >= start && ProjectUtils.ParseProjectDate(task.Finish) <= end)
                    inRange.Add(uid);
            }
        }

        /// <summary>
        /// Follows every path from each first task (one with no predecessor inside the dates)
        /// through the successors inside the dates. Partial paths wait in the spilling line queue
        /// as two lines: the task reached, then "start;finish;/uid/uid/" where start and finish are
        /// the minutes from the path's beginning to that task's start and finish.
        /// </summary>
        private void trace()
        {
            List<string> firstTasks = new List<string>();
            foreach (string uid in inRange)
            {
                if (!predecessors.ContainsKey(uid) || !predecessors[uid].Exists(p => inRange.Contains(p)))
                    firstTasks.Add(uid);
            }
            totalProcessCount = firstTasks.Count;

            int remaining = totalProcessCount;
            foreach (string first in firstTasks)
            {
                if (worker != null && worker.CancellationPending)
                    return;
                UpdateProgress(remaining, "Tracing from task " + toolUtils.task(first).ID + " . . .");

                toolUtils.bufferedWriteLine(first);
                toolUtils.bufferedWriteLine("0;" + toolUtils.duration(first) + ";/");
                string uid = toolUtils.bufferedReadLine();
                while (uid != null)
                {
                    string[] parts = toolUtils.bufferedReadLine().Split(';');
                    int taskStart = int.Parse(parts[0], CultureInfo.InvariantCulture);
                    int taskFinish = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    string path = parts[2] + uid + "/";

                    if (finishNodes.Contains(uid))
                    {
                        keepPath(path, taskFinish);
                    }
                    else
                    {
                        foreach (string succ in successors[uid])
                        {
                            // A task already in the path would loop (circular dependency).
                            if (!inRange.Contains(succ) || path.Contains("/" + succ + "/"))
                                continue;
                            int succFinish = linkedFinish(uid, succ, taskStart, taskFinish);
                            toolUtils.bufferedWriteLine(succ);
                            toolUtils.bufferedWriteLine((succFinish - toolUtils.duration(succ)) + ";" + succFinish + ";" + path);
                        }
                    }
                    uid = toolUtils.bufferedReadLine();
                }
                remaining--;
            }
            UpdateProgress(0, "Found the longest path: " + LongestPathLengthInDays.ToString("f2") + " days.");
        }

        /// <summary>
        /// The finish of the successor, in minutes from the path's beginning, given the
        /// predecessor's start and finish and the link's type and lag: FS and SS place the
        /// successor's start after the predecessor's finish or start, FF and SF its finish.
        /// </summary>
        private int linkedFinish(string pred, string succ, int predStart, int predFinish)
        {
            int lag = toolUtils.linkLag(pred, succ);
            int duration = toolUtils.duration(succ);
            switch (toolUtils.linkType(pred, succ))
            {
                case "SS":
                    return predStart + lag + duration;
                case "FF":
                    return predFinish + lag;
                case "SF":
                    return predStart + lag;
                default:
                    return predFinish + lag + duration;
            }
        }

        private void keepPath(string path, int length)
        {
            if (length < longestLength)
                return;
            if (length > longestLength)
            {
                longestLength = length;
                criticalPaths.Clear();
                totalPaths = 0;
            }
            criticalPaths.Add(new List<string>(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)));
            totalPaths++;
        }

        private void UpdateProgress(int remaining, string text)
        {
            // The window divides by TotalProcessCount, so nothing is reported without first tasks.
            if (worker != null && totalProcessCount > 0)
                worker.ReportProgress(remaining, text);
        }
    }
}
