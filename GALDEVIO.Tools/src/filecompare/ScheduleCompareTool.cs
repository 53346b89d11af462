/*
 * Compares two Microsoft Project files task by task, matching tasks across them by a chosen field.
 * Shared tasks are sorted into key lists for missed starts and finishes, starts and finishes
 * recorded before their planned dates, and changed start, finish or duration. The constructor
 * opens both files in one Project instance. Calculate then indexes each file's tasks by the chosen
 * field, finds tasks only in the second file (added) or only in the first (removed), and
 * classifies each shared task against one cut-off date taken from the second file. Results stay in
 * the public collections, and progress goes to the optional worker, rising from 10 to about 90.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.MSProject;
using GALDEVIOInternal;
using GALDEVIOCommon;

namespace GALDEVIO.Tools.filecompare
{
    /// <summary>
    /// One instance holds one pair of projects; each Calculate call reuses the result collections
    /// rather than replacing them.
    /// </summary>
    class ScheduleCompareTool
    {
        /// <summary>
        /// Null if LaunchProject returns null, in which case Calculate throws on its first project
        /// access.
        /// </summary>
        private readonly Project project1;
        private readonly Project project2;
        /// <summary>
        /// Kept as a double so the fractional per-task steps accumulate before each value is cast
        /// to int for reporting.
        /// </summary>
        private double amountCompleted;
        /// <summary>
        /// Chooses which task field is the matching key in the first file; p2UniqueFieldType does
        /// the same for the second file.
        /// </summary>
        private CriteriaFieldType p1UniqueFieldType;
        private CriteriaFieldType p2UniqueFieldType;
        private DateTime p1StatusDate;
        private DateTime p2StatusDate;
        /// <summary>
        /// Cut-off date used in place of the second file's status date when that file has none.
        /// </summary>
        private DateTime file2AccessDate;

        /// <summary>
        /// Set by Calculate to 10, 20, 30 and 40, then raised for each task; a value set beforehand
        /// is overwritten.
        /// </summary>
        public double AmountCompleted
        {
            get
            {
                return amountCompleted;
            }
            set
            {
                amountCompleted = value;
            }
        }
        /// <summary>
        /// Overwritten by Calculate from the first file's status date, so a value set beforehand is
        /// never used; P2StatusDate behaves the same for the second file.
        /// </summary>
        public DateTime P1StatusDate
        {
            get
            {
                return p1StatusDate;
            }
            set
            {
                p1StatusDate = value;
            }
        }

        public DateTime P2StatusDate
        {
            get
            {
                return p2StatusDate;
            }
            set
            {
                p2StatusDate = value;
            }
        }

        /// <summary>
        /// Keyed by the value GetUniqueFieldTypeValue returns for the chosen field. Calculate
        /// creates these collections when they are null and otherwise clears and refills the same
        /// instances, so a caller keeping a reference sees the new results.
        /// </summary>
        public Dictionary<object, Task> P1Tasks { get; set; }
        public Dictionary<object, Task> P2Tasks { get; set; }
        public Dictionary<object, Task> AddedTasks { get; set; }
        public Dictionary<object, Task> RemovedTasks { get; set; }
        /// <summary>
        /// The key lists from here on hold keys of tasks present in both files; a key can appear in
        /// several of them.
        /// </summary>
        public List<object> DidNotStartKeys { get; set; }
        public List<object> DidNotFinishKeys { get; set; }
        public List<object> ShouldNotHaveStartedKeys { get; set; }
        public List<object> ShouldNotHaveFinishedKeys { get; set; }
        public List<object> StartChangedKeys { get; set; }
        public List<object> FinishChangedKeys { get; set; }
        public List<object> DurationChangedKeys { get; set; }

        private SPLog log;
        public List<string> Messages;
        private ExtendedBackgroundWorker backgroundWorker;

        /// <summary>
        /// Opens the first file and then the second in the launched Project instance. ActiveProject
        /// is read straight after each open so that each field holds the project just opened, which
        /// makes the order of these calls matter. A null worker is allowed.
        /// </summary>
        public ScheduleCompareTool(string projectFile1, string projectFile2, DateTime file2AccessDate, CriteriaFieldType p1UniqueFieldType, CriteriaFieldType p2UniqueFieldType, ExtendedBackgroundWorker worker)
        {
            pculib.PCUtil u = new pculib.PCUtil();
            Application app = u.LaunchProject();
            if (app != null)
            {
                ProjectUtils.TryOpenFile(app, projectFile1, false);
                project1 = app.ActiveProject;
                app.SelectAll();
                ProjectUtils.TryShowAllTasks(app);
                ProjectUtils.TryOpenFile(app, projectFile2, false);
                project2 = app.ActiveProject;
                app.SelectAll();
                ProjectUtils.TryShowAllTasks(app);
            }

            this.p1UniqueFieldType = p1UniqueFieldType;
            this.p2UniqueFieldType = p2UniqueFieldType;
            this.file2AccessDate = file2AccessDate;
            
            log = new SPLog(Globals.AppDataFolder, "schedulecompare.log", LogType.Info, true);
            this.backgroundWorker = worker;
        }

        /// <summary>
        /// Does nothing when there is no worker, so Calculate can also run without a background
        /// worker.
        /// </summary>
        private void PostProgress(int percentage, string status)
        {
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(percentage, status);
            }
        }


        /// <summary>
        /// Rebuilds every result from scratch, and requires both projects to have been opened by
        /// the constructor.
        /// </summary>
        public void Calculate()
        {
            if (P1Tasks == null)
            {
                P1Tasks = new Dictionary<object, Task>();
            }
            else
            {
                P1Tasks.Clear();
            }

            if (P2Tasks == null)
            {
                P2Tasks = new Dictionary<object, Task>();
            }
            else
            {
                P2Tasks.Clear();
            }

            if (Messages == null)
            {
                Messages = new List<string>();
            }
            else
            {
                Messages.Clear();
            }

            if (AddedTasks == null)
            {
                AddedTasks = new Dictionary<object, Task>();
            }
            else
            {
                AddedTasks.Clear();
            }

            if (RemovedTasks == null)
            {
                RemovedTasks = new Dictionary<object, Task>();
            }
            else
            {
                RemovedTasks.Clear();
            }

            if (DidNotStartKeys == null)
            {
                DidNotStartKeys = new List<object>();
            }
            else
            {
                DidNotStartKeys.Clear();
            }

            if (DidNotFinishKeys == null)
            {
                DidNotFinishKeys = new List<object>();
            }
            else
            {
                DidNotFinishKeys.Clear();
            }

            if (ShouldNotHaveStartedKeys == null)
            {
                ShouldNotHaveStartedKeys = new List<object>();
            }
            else
            {
                ShouldNotHaveStartedKeys.Clear();
            }

            if (ShouldNotHaveFinishedKeys == null)
            {
                ShouldNotHaveFinishedKeys = new List<object>();
            }
            else
            {
                ShouldNotHaveFinishedKeys.Clear();
            }

            if (StartChangedKeys == null)
            {
                StartChangedKeys = new List<object>();
            }
            else
            {
                StartChangedKeys.Clear();
            }

            if (FinishChangedKeys == null)
            {
                FinishChangedKeys = new List<object>();
            }
            else
            {
                FinishChangedKeys.Clear();
            }

            if (DurationChangedKeys == null)
            {
                DurationChangedKeys = new List<object>();
            }
            else
            {
                DurationChangedKeys.Clear();
            }

            // Wherever ParseProjectDate returns DateTime.MinValue, the checks below treat the date
            // as absent.
            P1StatusDate = ProjectUtils.ParseProjectDate(project1.StatusDate);
            P2StatusDate = ProjectUtils.ParseProjectDate(project2.StatusDate);
            AmountCompleted = 10;
            this.PostProgress((int)AmountCompleted, "");

            foreach (Task projectTask1 in project1.Tasks)
            {
                if (projectTask1 != null)
                {
                    // Null entries are skipped. Add throws ArgumentException when two tasks in one
                    // file share a key value, such as two equal Text values, so the chosen field
                    // must be unique within each file.
                    P1Tasks.Add(GetUniqueFieldTypeValue(p1UniqueFieldType, projectTask1), projectTask1);
                }
            }
            
            AmountCompleted = 20;
            this.PostProgress((int)AmountCompleted, "");

            foreach (Task projectTask2 in project2.Tasks)
            {
                if (projectTask2 != null)
                {
                    // Keys are compared with object equality, so tasks match only if both fields
                    // yield equal values of the same runtime type; a boxed 5 and a boxed 5.0 do
                    // not match.
                    P2Tasks.Add(GetUniqueFieldTypeValue(p2UniqueFieldType, projectTask2), projectTask2);
                }
            }

            AmountCompleted = 30;
            this.PostProgress((int)AmountCompleted, "");


            // Added tasks are those whose key exists only in the second file; they get no further
            // classification.
            foreach (KeyValuePair<object, Task> item in P2Tasks)
            {
                if (!P1Tasks.ContainsKey(item.Key))
                {
                    AddedTasks.Add(item.Key, item.Value);
                }
                
            }

            AmountCompleted = 40;
            this.PostProgress((int)AmountCompleted, "");

            // The last 50 points are spread over the first file's tasks. For example, 200 tasks
            // give 0.25 each and end at 90, while 7 tasks give 7.14 each and end at 89.98,
            // reported as 89. With no tasks the quotient is infinite, but the loop never runs.
            double progressPerTask =  Math.Round((50.0 / P1Tasks.Count), 2);
            
            //Compute Changed Tasks and Removed Tasks
            foreach (KeyValuePair<object, Task> item in P1Tasks)
            {
                // Removed tasks are those whose key is missing from the second file; they are not
                // classified further.
                if (!P2Tasks.ContainsKey(item.Key))
                {
                    RemovedTasks.Add(item.Key, item.Value);
                }
                else
                {
                    // The cut-off is the second file's status date, or the supplied access date
                    // when that is absent; it is the same for every task.
                    DateTime effectiveDate = P2StatusDate != DateTime.MinValue ? P2StatusDate : file2AccessDate;
                    DateTime p1PlannedStart = ProjectUtils.ParseProjectDate(item.Value.Start);
                    DateTime p2PlannedStart = ProjectUtils.ParseProjectDate(P2Tasks[item.Key].Start);
                    DateTime p1ActualStart = ProjectUtils.ParseProjectDate(item.Value.ActualStart);
                    DateTime p2ActualStart = ProjectUtils.ParseProjectDate(P2Tasks[item.Key].ActualStart);
                    DateTime p1PlannedFinish = ProjectUtils.ParseProjectDate(item.Value.Finish);
                    DateTime p2PlannedFinish = ProjectUtils.ParseProjectDate(P2Tasks[item.Key].Finish);
                    DateTime p1ActualFinish = ProjectUtils.ParseProjectDate(item.Value.ActualFinish);
                    DateTime p2ActualFinish = ProjectUtils.ParseProjectDate(P2Tasks[item.Key].ActualFinish);
                    double p1Duration  = ProjectUtils.ParseProjectDouble(item.Value.Duration);
                    double p2Duration = ProjectUtils.ParseProjectDouble(P2Tasks[item.Key].Duration);
                    
                    // Missed start: the first file planned the start on or before the cut-off, but
                    // the second file has no actual start or one after the cut-off. For example, a
                    // planned start three days before the cut-off with no actual start in the
                    // second file is listed.
                    if ((p1PlannedStart != DateTime.MinValue) && p1PlannedStart <= effectiveDate)
                    {
                        if ((p2ActualStart == DateTime.MinValue) || p2ActualStart > effectiveDate)
                        {
                            DidNotStartKeys.Add(item.Key);
                        }
                    }
                    // Missed finish follows the same rule, using planned finish from the first
                    // file and actual finish from the second.
                    if ((p1PlannedFinish != DateTime.MinValue) && p1PlannedFinish <= effectiveDate)
                    {
                        if ((p2ActualFinish == DateTime.MinValue) || p2ActualFinish > effectiveDate)
                        {
                            DidNotFinishKeys.Add(item.Key);
                        }
                    }

                    // Early start: the second file records an actual start on or before the
                    // cut-off although the first file planned it after. An absent planned start
                    // (MinValue) is never after the cut-off, so it never qualifies.
                    if ((p2ActualStart != DateTime.MinValue) && (p2ActualStart <= effectiveDate) && (p1PlannedStart > effectiveDate))
                    {
                        ShouldNotHaveStartedKeys.Add(item.Key);
                    }

                    // Early finish applies the same test to actual and planned finish dates.
                    if ((p2ActualFinish != DateTime.MinValue) && (p2ActualFinish <= effectiveDate) && (p1PlannedFinish > effectiveDate))
                    {
                        ShouldNotHaveFinishedKeys.Add(item.Key);
                    }

                    // Plain inequality, so a date present in one file and absent in the other also
                    // counts as changed; durations below are compared as exact doubles.
                    if (p1PlannedStart != p2PlannedStart)
                    {
                        StartChangedKeys.Add(item.Key);
                    }

                    if (p1PlannedFinish != p2PlannedFinish)
                    {
                        FinishChangedKeys.Add(item.Key);
                    }

                    if (p1Duration != p2Duration)
                    {
                        DurationChangedKeys.Add(item.Key);
                    }
                }
                // Progress advances for every first-file task, whether removed or shared.
                AmountCompleted += progressPerTask;
                this.PostProgress((int)AmountCompleted, "");
            }  
        }

        /// <summary>
        /// Returns the boxed value of the task field named by the enum. The ID case returns
        /// UniqueID, not the displayed ID, and any enum value not listed also falls back to
        /// UniqueID.
        /// </summary>
        public object GetUniqueFieldTypeValue(CriteriaFieldType uniqueFieldType, Task task)
        {
            object taskUniqueFieldTypeValue = null;
            
            // Number cases yield numeric values and Text cases yield strings, so using a Number
            // field in one file and a Text field in the other matches no tasks.
            switch (uniqueFieldType)
            {
                case CriteriaFieldType.ID:
                    taskUniqueFieldTypeValue = task.UniqueID;
                    break;
                case CriteriaFieldType.Number1:
                    taskUniqueFieldTypeValue = task.Number1;
                    break;
                case CriteriaFieldType.Number10:
                    taskUniqueFieldTypeValue = task.Number10;
                    break;
                case CriteriaFieldType.Number11:
                    taskUniqueFieldTypeValue = task.Number11;
                    break;
                case CriteriaFieldType.Number12:
                    taskUniqueFieldTypeValue = task.Number12;
                    break;
                case CriteriaFieldType.Number13:
                    taskUniqueFieldTypeValue = task.Number13;
                    break;
                case CriteriaFieldType.Number14:
                    taskUniqueFieldTypeValue = task.Number14;
                    break;
                case CriteriaFieldType.Number15:
                    taskUniqueFieldTypeValue = task.Number15;
                    break;
                case CriteriaFieldType.Number16:
                    taskUniqueFieldTypeValue = task.Number16;
                    break;
                case CriteriaFieldType.Number17:
                    taskUniqueFieldTypeValue = task.Number17;
                    break;
                case CriteriaFieldType.Number18:
                    taskUniqueFieldTypeValue = task.Number18;
                    break;
                case CriteriaFieldType.Number19:
                    taskUniqueFieldTypeValue = task.Number19;
                    break;
                case CriteriaFieldType.Number2:
                    taskUniqueFieldTypeValue = task.Number2;
                    break;
                case CriteriaFieldType.Number20:
                    taskUniqueFieldTypeValue = task.Number20;
                    break;
                case CriteriaFieldType.Number3:
                    taskUniqueFieldTypeValue = task.Number3;
                    break;
                case CriteriaFieldType.Number4:
                    taskUniqueFieldTypeValue = task.Number4;
                    break;
                case CriteriaFieldType.Number5:
                    taskUniqueFieldTypeValue = task.Number5;
                    break;
                case CriteriaFieldType.Number6:
                    taskUniqueFieldTypeValue = task.Number6;
                    break;
                case CriteriaFieldType.Number7:
                    taskUniqueFieldTypeValue = task.Number7;
                    break;
                case CriteriaFieldType.Number8:
                    taskUniqueFieldTypeValue = task.Number8;
                    break;
                case CriteriaFieldType.Number9:
                    taskUniqueFieldTypeValue = task.Number9;
                    break;
                case CriteriaFieldType.Text1:
                    taskUniqueFieldTypeValue = task.Text1;
                    break;
                case CriteriaFieldType.Text10:
                    taskUniqueFieldTypeValue = task.Text10;
                    break;
                case CriteriaFieldType.Text11:
                    taskUniqueFieldTypeValue = task.Text11;
                    break;
                case CriteriaFieldType.Text12:
                    taskUniqueFieldTypeValue = task.Text12;
                    break;
                case CriteriaFieldType.Text13:
                    taskUniqueFieldTypeValue = task.Text13;
                    break;
                case CriteriaFieldType.Text14:
                    taskUniqueFieldTypeValue = task.Text14;
                    break;
                case CriteriaFieldType.Text15:
                    taskUniqueFieldTypeValue = task.Text15;
                    break;
                case CriteriaFieldType.Text16:
                    taskUniqueFieldTypeValue = task.Text16;
                    break;
                case CriteriaFieldType.Text17:
                    taskUniqueFieldTypeValue = task.Text17;
                    break;
                case CriteriaFieldType.Text18:
                    taskUniqueFieldTypeValue = task.Text18;
                    break;
                case CriteriaFieldType.Text19:
                    taskUniqueFieldTypeValue = task.Text19;
                    break;
                case CriteriaFieldType.Text2:
                    taskUniqueFieldTypeValue = task.Text2;
                    break;
                case CriteriaFieldType.Text20:
                    taskUniqueFieldTypeValue = task.Text20;
                    break;
                case CriteriaFieldType.Text21:
                    taskUniqueFieldTypeValue = task.Text21;
                    break;
                case CriteriaFieldType.Text22:
                    taskUniqueFieldTypeValue = task.Text22;
                    break;
                case CriteriaFieldType.Text23:
                    taskUniqueFieldTypeValue = task.Text23;
                    break;
                case CriteriaFieldType.Text24:
                    taskUniqueFieldTypeValue = task.Text24;
                    break;
                case CriteriaFieldType.Text25:
                    taskUniqueFieldTypeValue = task.Text25;
                    break;
                case CriteriaFieldType.Text26:
                    taskUniqueFieldTypeValue = task.Text26;
                    break;
                case CriteriaFieldType.Text27:
                    taskUniqueFieldTypeValue = task.Text27;
                    break;
                case CriteriaFieldType.Text28:
                    taskUniqueFieldTypeValue = task.Text28;
                    break;
                case CriteriaFieldType.Text29:
                    taskUniqueFieldTypeValue = task.Text29;
                    break;
                case CriteriaFieldType.Text3:
                    taskUniqueFieldTypeValue = task.Text3;
                    break;
                case CriteriaFieldType.Text30:
                    taskUniqueFieldTypeValue = task.Text30;
                    break;
                case CriteriaFieldType.Text4:
                    taskUniqueFieldTypeValue = task.Text4;
                    break;
                case CriteriaFieldType.Text5:
                    taskUniqueFieldTypeValue = task.Text5;
                    break;
                case CriteriaFieldType.Text6:
                    taskUniqueFieldTypeValue = task.Text6;
                    break;
                case CriteriaFieldType.Text7:
                    taskUniqueFieldTypeValue = task.Text7;
                    break;
                case CriteriaFieldType.Text8:
                    taskUniqueFieldTypeValue = task.Text8;
                    break;
                case CriteriaFieldType.Text9:
                    taskUniqueFieldTypeValue = task.Text9;
                    break;
                // Any other enum value keys tasks on UniqueID, the same as the ID case.
                default:
                    taskUniqueFieldTypeValue = task.UniqueID;
                    break;
            }
            return taskUniqueFieldTypeValue;
        }
    }
}
