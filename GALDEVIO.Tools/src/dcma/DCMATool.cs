/*
 * Computes a 14 point schedule assessment over a Microsoft Project plan through the MSProject
 * interop API. The constructor binds to a supplied project, or launches Project and opens the
 * configured file. calculate then resets all state and, in TaskInFilter mode, snapshots the
 * level-of-effort filter. It walks every task once, sorting tasks into per-check dictionaries
 * keyed by UniqueID and counting links and constraints, then turns those counts into percentage
 * scores, BEI ratios and a CPLI value. The public counters, dictionaries and score properties only
 * hold meaningful results after calculate has run; progress and cancellation go through the
 * optional background worker.
 */
using pculib;
using Microsoft.Office.Interop.MSProject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GALDEVIOCommon;
using GALDEVIOInternal;
using System.ComponentModel;




namespace GALDEVIO.Tools.dcma
{
    /// <summary>
    /// Holds the state of one assessment run. calculate clears and refills every collection and
    /// counter below, and the public members read them back.
    /// </summary>
    class DCMATool
    {
        /// <summary>
        /// The plan under analysis. It is readonly, yet the constructor may still assign it the
        /// project it opens when none is supplied.
        /// </summary>
        readonly private Project project;
        /// <summary>
        /// Project application used for filtering and selection in BuildFilteredLOETaskList; taken
        /// from the supplied project or launched by the constructor.
        /// </summary>
        private _MSProject app;
	    private SPLog log;
	    /// <summary>
	    /// Warnings for the caller, rebuilt on each calculate; null until the first run, which
	    /// messageCount reports as zero.
	    /// </summary>
	    private List<string> messages = null;
	    /// <summary>
	    /// Every task dictionary below is keyed by the task's UniqueID and refilled from scratch by
	    /// calculate. totalTasks holds non-summary, non-LOE tasks with positive duration; actual
	    /// finish splits it into completeTasks and incompleteTasks.
	    /// </summary>
	    private Dictionary<int,Task> totalTasks = null;
	    private Dictionary<int,Task> completeTasks = null;
	    private Dictionary<int,Task> incompleteTasks = null;
	    /// <summary>
	    /// Total tasks whose baseline finish is on or before the status date; the denominator for
	    /// the missed-task score and both BEI ratios.
	    /// </summary>
	    private Dictionary<int,Task> baselinedAsCompleteTasks = null;
	    /// <summary>
	    /// The lists from here to revisedBEITasks hold the tasks failing each check; most checks
	    /// consider only incomplete total tasks.
	    /// </summary>
	    private Dictionary<int, Task> missingLogicTasks = null;
        private Dictionary<int, Task> haveLeadTasks = null;
        private Dictionary<int, Task> haveLagTasks = null;
        private Dictionary<int, Task> relTypeTasks = null;
        private Dictionary<int, Task> hardConstraintTasks = null;
        private Dictionary<int, Task> highFloatTasks = null;
        private Dictionary<int, Task> negativeFloatTasks = null;
        private Dictionary<int, Task> highDurationTasks = null;
        private Dictionary<int, Task> invalidForecastDatesTasks = null;
        private Dictionary<int, Task> invalidActualDatesTasks = null;
        private Dictionary<int, Task> noAssignedResourcesTasks = null;
        private Dictionary<int, Task> missedTasks = null;
        private Dictionary<int, Task> traditionalBEITasks = null;
        private Dictionary<int, Task> revisedBEITasks = null;
        /// <summary>
        /// Predecessor link counts by type, taken only from incomplete total tasks; their sum
        /// becomes totalLinks, the denominator for the link-type, lead and lag scores.
        /// </summary>
        private int fslinks = 0;
        private int fflinks = 0;
        private int sflinks = 0;
        private int sslinks = 0;
        private int totalLinks = 0;
        /// <summary>
        /// Sums of '-' and '+' signs in the predecessor strings of flagged tasks, so a task with
        /// two leads adds 2.
        /// </summary>
        private int totalLeads = 0;
        private int totalLags = 0;
        /// <summary>
        /// Per-type hard constraint counts, incremented as a side effect of haveHardConstraint.
        /// </summary>
        private int mfotasks = 0;
        private int msotasks = 0;
        private int snlttasks = 0;
        private int fnlttasks = 0;
        private int BEINumerator = 0;
        private int traditionalBEIDenominator = 0;
        private int revisedBEIDenominator = 0;

        // scores
        private float missingLogicScore = 0.0f;
        /// <summary>
        /// Most scores are percentages; the two BEI scores are ratios and cpliScore is an index. A
        /// score is NaN when its denominator was zero, and the public getters report that as 0.
        /// </summary>
        private float haveLagScore = 0.0f;
        private float haveLeadScore = 0.0f;
        private float hardConstraintScore = 0.0f;
        private float highFloatScore = 0.0f;
        private float negativeFloatScore = 0.0f;
        private float highDurationScore = 0.0f;
        private float invalidForecastDatesScore = 0.0f;
        private float invalidActualDatesScore = 0.0f;
        private float noAssignedResourcesScore = 0.0f;
        private float missedTasksScore = 0.0f;
        private float traditionalBEIScore = 0.0f;
        private float revisedBEIScore = 0.0f;
        private float fsScore = 0.0f;
        private float ffssScore = 0.0f;
        private float sfScore = 0.0f;
        private float cpliScore = 0.0f;
        /// <summary>
        /// Early finish of the latest-finishing critical, linked task, kept together with
        /// latestFinishTask; it is the end point the CPLI dummy task is trimmed back to.
        /// </summary>
        private DateTime latestFinish = DateTime.MinValue;
        /// <summary>
        /// CPLI inputs in minutes: cpliFloat is the smallest total slack among critical linked
        /// tasks, and cpliLength is the final dummy task duration.
        /// </summary>
        private int cpliFloat = 0;
        private int cpliLength = 0;
        /// <summary>
        /// Last progress percentage reported by calculate (10, 20, 80 or 90).
        /// </summary>
        private int amountCompleted = 0;
        private string appDataFolder = "";
        private Task latestFinishTask = null;
        /// <summary>
        /// Set when CPLI cannot be measured: either the status date lies after the latest critical
        /// finish, or the project is read-only.
        /// </summary>
        public string CPLIErrorText { get; set; }
        /// <summary>
        /// Optional; when null, progress reports and cancellation checks are skipped.
        /// </summary>
        private GALDEVIOInternal.ExtendedBackgroundWorker worker = null;

        private DCMASettings settings = null;
        /// <summary>
        /// UniqueIDs the LOE filter showed, captured once per calculate in TaskInFilter mode;
        /// IsLOETask looks them up so the filter is not reapplied for each task.
        /// </summary>
        private List<int> filteredLOETasks = null;

        /// <summary>
        /// settings must not be null: ApplicationFolder is read from it before anything else
        /// happens.
        /// </summary>
        public DCMATool(
                Project project,
                DCMASettings settings,
                GALDEVIOInternal.SPLog log,
                GALDEVIOInternal.ExtendedBackgroundWorker worker
                )
        {
            this.log = log;
            this.project = project;
            this.settings = settings;
            this.worker = worker;
            this.appDataFolder = settings.ApplicationFolder;

            // With no project passed in, a new Project instance is launched and the configured
            // file is opened. A supplied project brings its own application, which
            // BuildFilteredLOETaskList uses for the UsingFilter mode.
            if (project == null)
            {
                PCUtil pcu = new PCUtil();
                this.app = pcu.LaunchProject();
                // The file must be open before the active project is read from the application;
                // the project found there replaces the null argument.
                ProjectUtils.TryOpenFile(this.app, this.settings.ProjectFileName, false);
                this.project = ProjectUtils.TryGetActiveProject(this.app);
                this.app.SelectAll();
                ProjectUtils.TryShowAllTasks(this.app);
            }
            else
            {
                this.app = project.Application;
            }

        }

        /// <summary>
        /// This resets all counters and lists, then walks every task once, then derives the scores,
        /// then measures CPLI. It returns false only on cancel or a missing status date.
        /// </summary>
        public bool calculate()
        {
            // Counts total tasks lacking a baseline finish; it feeds the missing-baseline warning
            // and the revised BEI denominator.
            int missingBaselineCount = 0;
            // These counters are zeroed up front, but totalLinks and the scores are only
            // reassigned after the task loop. An early return below therefore leaves the previous
            // run's scores in place.
            this.fslinks = 0;
            this.fflinks = 0;
            this.sslinks = 0;
            this.sflinks = 0;
            this.mfotasks = 0;
            this.msotasks = 0;
            this.snlttasks = 0;
            this.fnlttasks = 0;
            this.totalLeads = 0;
            this.totalLags = 0;
            // Critical-path trackers for CPLI. Starting at double.MaxValue means the first
            // critical task's slack always replaces smallestSlack.
            DateTime latestEFinish = DateTime.MinValue;
            double smallestSlack = double.MaxValue;
            

            // Cleared rather than replaced, so callers holding the Messages list see the new run's
            // warnings.
            if (this.messages != null)
            {
                this.messages.Clear();
            }
            else
            {
                this.messages = new List<string>();
            }

            // clear the task lists
            if (this.totalTasks != null)
            {
                this.totalTasks.Clear();
            }
            else
            {
                this.totalTasks = new Dictionary<int, Task>();
            }
            if (this.completeTasks != null)
            {
                this.completeTasks.Clear();
            }
            else
            {
                this.completeTasks = new Dictionary<int, Task>();
            }
            if (this.incompleteTasks != null)
            {
                this.incompleteTasks.Clear();
            }
            else
            {
                this.incompleteTasks = new Dictionary<int, Task>();
            }
            if (this.baselinedAsCompleteTasks != null)
            {
                this.baselinedAsCompleteTasks.Clear();
            }
            else
            {
                this.baselinedAsCompleteTasks = new Dictionary<int, Task>();
            }
            if (this.missingLogicTasks != null)
            {
                this.missingLogicTasks.Clear();
            }
            else
            {
                this.missingLogicTasks = new Dictionary<int, Task>();
            }
            if (this.haveLeadTasks != null)
            {
                this.haveLeadTasks.Clear();
            }
            else
            {
                this.haveLeadTasks = new Dictionary<int, Task>();
            }
            if (this.haveLagTasks != null)
            {
                this.haveLagTasks.Clear();
            }
            else
            {
                this.haveLagTasks = new Dictionary<int, Task>();
            }
            if (this.relTypeTasks != null)
            {
                this.relTypeTasks.Clear();
            }
            else
            {
                this.relTypeTasks = new Dictionary<int, Task>();
            }
            if (this.hardConstraintTasks != null)
            {
                this.hardConstraintTasks.Clear();
            }
            else
            {
                this.hardConstraintTasks = new Dictionary<int, Task>();
            }
            if (this.highFloatTasks != null)
            {
                this.highFloatTasks.Clear();
            }
            else
            {
                this.highFloatTasks = new Dictionary<int, Task>();
            }
            if (this.negativeFloatTasks != null)
            {
                this.negativeFloatTasks.Clear();
            }
            else
            {
                this.negativeFloatTasks = new Dictionary<int, Task>();
            }
            if (this.highDurationTasks != null)
            {
                this.highDurationTasks.Clear();
            }
            else
            {
                this.highDurationTasks = new Dictionary<int, Task>();
            }
            if (this.invalidForecastDatesTasks != null)
            {
                this.invalidForecastDatesTasks.Clear();
            }
            else
            {
                this.invalidForecastDatesTasks = new Dictionary<int, Task>();
            }
            if (this.invalidActualDatesTasks != null)
            {
                this.invalidActualDatesTasks.Clear();
            }
            else
            {
                this.invalidActualDatesTasks = new Dictionary<int, Task>();
            }
            if (this.noAssignedResourcesTasks != null)
            {
                this.noAssignedResourcesTasks.Clear();
            }
            else
            {
                this.noAssignedResourcesTasks = new Dictionary<int, Task>();
            }
            if (this.missedTasks != null)
            {
                this.missedTasks.Clear();
            }
            else
            {
                this.missedTasks = new Dictionary<int, Task>();
            }
            if (this.traditionalBEITasks != null)
            {
                this.traditionalBEITasks.Clear();
            }
            else
            {
                this.traditionalBEITasks = new Dictionary<int, Task>();
            }
            if (this.revisedBEITasks != null)
            {
                this.revisedBEITasks.Clear();
            }
            else
            {
                this.revisedBEITasks = new Dictionary<int, Task>();
            }

            if (this.settings.LOEMappingRelationship == MappingRelationship.TaskInFilter)
            {
                // when using custom filter, indentify the subset of tasks included prior to
                // analysis to save time, instead of doing this evaluation for each task.

                BuildFilteredLOETaskList();

            } // LOEMappingRelationship.TaskInFilter

            // Progress milestones 10, 20, 80 and 90 follow LOE filter preparation, setup, the end
            // of the task walk and the end of scoring.
            amountCompleted = 10;
            UpdateProgress(amountCompleted);

            // Get the status date as a date

            DateTime statusDate = ProjectUtils.ParseProjectDate(project.StatusDate);

            // MinValue is the no-date marker throughout this method, so absent actuals and
            // baselines compare as the earliest possible date. Returning here leaves every score
            // unchanged.
            if (statusDate == DateTime.MinValue)
            {
                messages.Add("The project does not have a status date, so the 14 Point Assessment would not be valid."
                    + "<p>Recommendation: set the status date (in Project Properties) and run the tool again.");
                return false;
            }

            // Get the planning period end date
            DateTime planningPeriodEndDate;
            // The planning period end bounds the high-duration check. NoPlanningPeriod uses
            // DateTime.MaxValue, so every baseline start passes. SixMonthsFromStatus adds six
            // calendar months to the status date. Otherwise the date comes from settings.
            bool hasNoPlanningPeriod = settings.PlanningPeriod == DetailPlanningPeriod.NoPlanningPeriod;
            bool hasSixMonthsFromStatus = settings.PlanningPeriod == DetailPlanningPeriod.SixMonthsFromStatus;

            if (hasNoPlanningPeriod)
            {
                planningPeriodEndDate = DateTime.MaxValue;
            }
            else if (hasSixMonthsFromStatus)
            {
                planningPeriodEndDate = statusDate.AddMonths(6);
            }
            else // fixed date entered by person running the tool
            {
                planningPeriodEndDate = settings.DetailPeriodEndDate;
            }


            // Get the list of tasks

            amountCompleted = 20;
            UpdateProgress(amountCompleted);

            // iterate the tasks:
            foreach (Task task in project.Tasks)
            {
                // Cancellation is checked per task; returning false mid-loop leaves the
                // dictionaries only partly filled.
                if (worker != null && worker.CancellationPending) return false;
                // there are calculations that force us to look at ALL tasks to get an accurate
                // baseline count, last end date, spread of logic and lags
                bool isTotalTask = false;
                bool isIncompleteTask = false;
                bool isBaselinedAsComplete = false;
                string linkType = "";
                

                // Null entries are skipped, as are tasks whose Subproject field is non-empty.
                if (task == null) continue;
                if (task.Subproject.Length > 0) continue;

                bool isSummaryTask = task.Summary;
                bool isMilestone = task.Milestone;
                int duration = task.Duration;
                // Each date passes through ParseProjectDate, where MinValue means no value;
                // scheduledStart is the task's early start.
                DateTime actualStart = ProjectUtils.ParseProjectDate(task.ActualStart);
                DateTime scheduledStart = ProjectUtils.ParseProjectDate(task.EarlyStart);
                DateTime actualFinish = ProjectUtils.ParseProjectDate(task.ActualFinish);
                bool hasActualStart = actualStart != DateTime.MinValue;
                DateTime baselineStart = ProjectUtils.ParseProjectDate(task.BaselineStart);
                DateTime baselineFinish = ProjectUtils.ParseProjectDate(task.BaselineFinish);
                DateTime plannedFinish = ProjectUtils.ParseProjectDate(task.Finish);
                DateTime plannedStart = ProjectUtils.ParseProjectDate(task.Start);
                // Project reports total slack and duration in minutes, which is why the thresholds
                // below multiply days by HoursPerDay * 60.
                double totalSlack = ProjectUtils.ParseProjectDouble(task.TotalSlack);

                // determine if LOE task according to settings files
                bool isLOE = IsLOETask(task);

                // Milestones have zero duration, so they never become total tasks; neither do
                // summary or LOE tasks. Every check gated on isTotalTask ignores all of these.
                if (isSummaryTask == false && duration > 0 && isLOE == false)
                {
                    isTotalTask = true;
                    // (total always includes those baselined as complete)
                    totalTasks.Add(task.UniqueID, task);
                }
                else
                {
                    isTotalTask = false;
                }

                // Completion is decided only by the presence of an actual finish date, not by
                // percent complete.
                if (isTotalTask == true)
                {
                    // if task has an actual finish date then it will be included in the completed task list
                    if (actualFinish != DateTime.MinValue)
                    {
                        // use "completeTask" to hold the value of "isIncompleteTask" as a check for
                        // if task is in the complete or incomplete task list
                        completeTasks.Add(task.UniqueID, task);
                        isIncompleteTask = false;
                    }
                    else
                    {
                        incompleteTasks.Add(task.UniqueID, task);
                        isIncompleteTask = true;
                    }
                }

                // flag to use in later calculations for BEI
                bool haveBaselineFinish = false;

                // check if got baseline date value
                if (isTotalTask == true)
                {
                    // Missing baselines are counted only for total tasks, so the warning
                    // percentage and revised BEI share one population.
                    if (baselineFinish == DateTime.MinValue)
                    {
                        // not baseline, number of tasks that do not have baseline end dates
                        missingBaselineCount++;
                    }
                    else
                    {
                        haveBaselineFinish = true;
                    }

                    // if have a Baseline End and it is on or before the status date ...
                    if (haveBaselineFinish && baselineFinish <= statusDate)
                    {
                        baselinedAsCompleteTasks.Add(task.UniqueID, task);
                        isBaselinedAsComplete = true;
                    }
                    else
                    {
                        isBaselinedAsComplete = false;
                    }
                }

                // check tasks for no successors or predecessors (missing logic tasks)
                bool haveMissingLogic = task.UniqueIDPredecessors.Length == 0 || task.UniqueIDSuccessors.Length == 0;
                // A task is flagged when either list is empty, so one with predecessors but no
                // successors still counts.
                if (isTotalTask == true && isIncompleteTask == true && haveMissingLogic == true)
                {
                    missingLogicTasks.Add(task.UniqueID, task);
                }

                // check for leads on the tasks
                int haveLeadCount = Regex.Matches(task.UniqueIDPredecessors, "-").Count;
                // Each '-' counts as one lead; "4FS-2d,7SS+1d" has one lead and one lag. A task is
                // listed once but adds every lead it has to totalLeads.
                bool haveLead = haveLeadCount > 0;
                if (isTotalTask == true && isIncompleteTask == true && haveLead == true)
                {
                    haveLeadTasks.Add(task.UniqueID, task);
                    totalLeads += haveLeadCount;
                }

                // check for lags
                int haveLagCount = Regex.Matches(task.UniqueIDPredecessors, "\\+").Count;
                // The '+' is escaped because it is a regex quantifier; the counting otherwise
                // works as for leads.
                bool haveLag = haveLagCount > 0;
                if (isTotalTask == true && isIncompleteTask == true && haveLag == true)
                {
                    haveLagTasks.Add(task.UniqueID, task);
                    totalLags += haveLagCount;
                }

                if (isTotalTask == true && isIncompleteTask == true)
                {
                    // only increment if unique id predecessors is greater than 0.
                    if (task.UniqueIDPredecessors.Length > 0)
                    {
                        // Predecessors are comma separated. Each entry is uppercased and scanned
                        // for its first 'F' or 'S', and that letter plus the next one is the link
                        // type. "15SS-1d" finds 'S' at index 2 and gives "SS"; "12" has no letter
                        // and stays FS.
                        string[] links = task.UniqueIDPredecessors.Split(',');
                        bool haveNonFSLink = false;

                        foreach (string link in links)
                        {
                            bool foundLinkType = false;
                            string checkLink = link.ToUpper();
                            int i = 0;
                            // The scan stops one character short of the end, so checkLink[i + 1]
                            // is always in range.
                            for (; i < checkLink.Length - 1; i++)
                            {
                                if (checkLink[i] == 'F' || checkLink[i] == 'S')
                                {
                                    foundLinkType = true;
                                    break;
                                }
                            }

                            linkType = "FS";
                            if (foundLinkType)
                            {
                                linkType = checkLink[i] + checkLink[i + 1].ToString();
                            }

                            switch (linkType)
                            {
                                case "FS":
                                    this.fslinks++;
                                    break;
                                case "FF":
                                    this.fflinks++;
                                    break;
                                case "SS":
                                    this.sslinks++;
                                    break;
                                case "SF":
                                    this.sflinks++;
                                    break;
                                // A letter pair outside the four types is counted in no bucket but
                                // still marks the task as having a non-FS link.
                                default:
                                    break;
                            }
                            haveNonFSLink = haveNonFSLink || linkType != "FS";
                        }
                        // A task is listed here when any of its predecessors is not FS.
                        if (isTotalTask == true && isIncompleteTask == true && haveNonFSLink)
                        {
                            relTypeTasks.Add(task.UniqueID, task);
                        }
                    }
                }

                // check for hard constraints
                if (isTotalTask == true && isIncompleteTask == true && haveHardConstraint(task))
                {
                    hardConstraintTasks.Add(task.UniqueID, task);
                }

                bool haveNegativeFloat = totalSlack < 0;
                // 44 days in minutes: with 8 hours per day the threshold is 44 * 8 * 60 = 21120,
                // so slack above 21120 minutes is high float. Any slack below zero is negative
                // float.
                bool haveHighFloat = totalSlack > 44 * project.HoursPerDay * 60;

                if (isTotalTask == true && isIncompleteTask == true && haveHighFloat == true)
                {
                    highFloatTasks.Add(task.UniqueID, task);
                }
                if (isTotalTask == true && isIncompleteTask == true && haveNegativeFloat == true)
                {
                    negativeFloatTasks.Add(task.UniqueID, task);
                }


                // per DCMA these should only be tasks scheduled from the status date through the
                // completion of the 1st rolling wave plan. This is determined by the user when
                // running the tool.
                bool inPlanningPeriod = baselineStart <= planningPeriodEndDate;
                // Uses the same 44-day threshold on duration. A task with no baseline start parses
                // to MinValue, so it always counts as inside the planning period.
                bool haveHighDuration = duration > 44 * project.HoursPerDay * 60;
                if (isTotalTask == true && isIncompleteTask == true && inPlanningPeriod == true && haveHighDuration == true)
                {
                    highDurationTasks.Add(task.UniqueID, task);
                }

                // Flags a task that has not started although its early start already lies before
                // the status date.
                bool haveInvalidForecastDates = hasActualStart == false && scheduledStart < statusDate;
                if (isTotalTask == true && isIncompleteTask == true && haveInvalidForecastDates == true)
                {
                    invalidForecastDatesTasks.Add(task.UniqueID, task);
                }

                // The second branch covers any total task, complete or not. A missing actual
                // finish is MinValue and never exceeds the status date.
                bool haveInvalidActualDates = hasActualStart && actualStart > statusDate;
                if ((isTotalTask == true && isIncompleteTask == true && haveInvalidActualDates == true)
                    || (isTotalTask == true && actualFinish > statusDate))
                {
                    invalidActualDatesTasks.Add(task.UniqueID, task);
                }

                bool haveResources = duration >= 0;
                double taskBaselineWork = ProjectUtils.ParseProjectDouble(task.BaselineWork);
                double taskBaselineCost = ProjectUtils.ParseProjectDouble(task.BaselineCost);
                // A task is flagged when neither its baseline work nor its baseline cost is above
                // zero, so a task with no baseline at all lands here.
                bool haveResourceAssigned = haveResources && (taskBaselineWork > 0 || taskBaselineCost > 0);
                if (isTotalTask == true && isIncompleteTask == true && haveResourceAssigned == false)
                {
                    noAssignedResourcesTasks.Add(task.UniqueID, task);
                }

                double taskFinishVariance = ProjectUtils.ParseProjectDouble(task.FinishVariance);
                // A missed task was baselined to finish by the status date and has positive finish
                // variance. isBaselinedAsComplete is only set for total tasks, so both complete
                // and incomplete ones qualify.
                bool haveMissedTask = isBaselinedAsComplete && taskFinishVariance > 0;

                if (isTotalTask == true && haveMissedTask == true)
                {
                    missedTasks.Add(task.UniqueID, task);
                }

                // CPLI inputs come from non-summary tasks with at least one link and total slack
                // at or below zero. isTotalTask is not checked, so LOE and milestone tasks can
                // also set the latest early finish and smallest slack.
                if (isSummaryTask == false)
                {
                    if (task.UniqueIDPredecessors.Length > 0 || task.UniqueIDSuccessors.Length > 0)
                    {
                        if (totalSlack <= 0)
                        {
                            DateTime taskEarlyFinish = ProjectUtils.ParseProjectDate(task.EarlyFinish);
                            if (taskEarlyFinish > latestEFinish)
                            {
                                latestEFinish = taskEarlyFinish;
                                latestFinish = latestEFinish;
                                latestFinishTask = task;
                            }

                            // The smallest slack is the most negative one; with only zero-slack
                            // tasks it ends at 0.
                            if (totalSlack < smallestSlack)
                            {
                                smallestSlack = totalSlack;
                            }
                        }
                    }
                }

                // BEI
                bool haveActualFinish = actualFinish != DateTime.MinValue && actualFinish <= statusDate;
                // An actual finish after the status date does not count as finished here, so such
                // a task stays in the traditional BEI list.
                if (isBaselinedAsComplete == true && haveActualFinish == false)
                {
                    traditionalBEITasks.Add(task.UniqueID, task);
                }
                // The revised list also takes total tasks with no baseline finish, matching the
                // revised denominator below.
                if ((isBaselinedAsComplete == true && haveActualFinish == false)
                    || (isTotalTask == true && haveBaselineFinish == false))
                {
                    revisedBEITasks.Add(task.UniqueID, task);
                }
            } // end foreach loop

            // Calculate the score
            amountCompleted = 80;
            UpdateProgress(amountCompleted);

            // With no total tasks this is 0/0, giving NaN; NaN > 0 is false, so no warning is
            // added. "f1" prints one decimal place.
            float missingBaselinePercent = (float)(missingBaselineCount) / totalTasks.Count * 100;
            if (missingBaselinePercent > 0)
            {
                messages.Add(missingBaselineCount + " tasks ("
                    + missingBaselinePercent.ToString("f1")
                    + "% of Total Tasks) were missing a baseline finish value required for correct calculation of some of the metrics.  The Planned dates were used instead. Where baseline values are missing, the results are not valid.<p>Recommendation: Save a baseline and and run the tool again.");
            }

            amountCompleted = 90;
            UpdateProgress(amountCompleted);

            // Calculate metrics
            totalLinks = fslinks + fflinks + sslinks + sflinks;

            // When there are no incomplete links, totalLinks is 0, which makes these ratios NaN.
            // The public getters turn NaN into 0.
            fsScore = (float)(fslinks) / totalLinks * 100;
            ffssScore = (float)(fflinks + sslinks) / totalLinks * 100;
            sfScore = (float)(sflinks) / totalLinks * 100;

            // Task-based scores are the flagged count over incomplete total tasks times 100: 6 of
            // 120 gives 5.
            missingLogicScore = (float)(missingLogicTasks.Count) / incompleteTasks.Count * 100;
            // Lag and lead scores divide by all counted links rather than by tasks: 3 lags across
            // 60 links gives 5.
            haveLagScore = (float)(totalLags)/totalLinks * 100;
            haveLeadScore = (float)(totalLeads) / totalLinks * 100;
            hardConstraintScore = (float)(hardConstraintTasks.Count) / incompleteTasks.Count * 100;
            highFloatScore = (float)(highFloatTasks.Count) / incompleteTasks.Count * 100;
            negativeFloatScore = (float)(negativeFloatTasks.Count) / incompleteTasks.Count * 100;
            highDurationScore = (float)(highDurationTasks.Count) / incompleteTasks.Count * 100;
            // The denominator here is twice the task count: 3 flagged of 50 incomplete tasks gives
            // 3 / 100 * 100 = 3.
            invalidForecastDatesScore =
                (float)(invalidForecastDatesTasks.Count) 
               /
                 ((incompleteTasks.Count) * 2) * 100;

            // Same doubling, but over all total tasks, since this check includes completed tasks.
            invalidActualDatesScore =
                (float)(invalidActualDatesTasks.Count)
               /
                 ((totalTasks.Count) * 2) * 100;

            noAssignedResourcesScore =
                (float)(noAssignedResourcesTasks.Count) / incompleteTasks.Count * 100;

            // Over tasks baselined to finish by the status date: 4 missed of 40 gives 10.
            missedTasksScore = (float)(missedTasks.Count) / baselinedAsCompleteTasks.Count * 100;

            // BEI scores are ratios, not percentages: 40 complete against 50 baselined gives 0.8.
            // Adding 10 missing baselines makes the revised score 40 / 60, about 0.667.
            traditionalBEIScore =
                 (float)(completeTasks.Count) / baselinedAsCompleteTasks.Count;

            revisedBEIScore =
                (float)(completeTasks.Count) / (baselinedAsCompleteTasks.Count + missingBaselineCount);

            // Calculate CPLI (dummy object is added and later removed from MSP)
            object missing = System.Type.Missing;
            // -1 remains when CPLI is not measured. The method still returns true in those cases
            // because the other scores are already set.
            this.cpliScore = -1;
            // When no critical linked task was found, latestEFinish is still MinValue and this
            // branch fires.
            if (statusDate > latestEFinish)
            {
                CPLIErrorText = "Status date cannot be greater than the last end date.";
                return true;
            }
            if (!project.ReadOnly)
            {
                // The dummy starts no earlier than the status date, with its own total slack plus
                // one day as duration. The loop then trims it a day at a time until its early
                // finish no longer passes the latest critical finish.
                Task dummy = project.Tasks.Add("GALDEVIO DUMMY TASK", missing);
                dummy.ConstraintType = "Start No Earlier Than";
                dummy.ConstraintDate = statusDate as object;
                double dummyDuration = ProjectUtils.ParseProjectDouble(dummy.TotalSlack) + 60 * project.HoursPerDay;
                dummy.Duration = (int)dummyDuration;

                // if dummy end point is greater than latest end date, reduce length of dummy task
                while ((DateTime)((dummy.EarlyFinish)) > latestEFinish)
                {
                    dummyDuration -= project.HoursPerDay * 60; // convert days to minutes
                    dummy.Duration = (int)dummyDuration;
                }
                this.cpliFloat = (int)smallestSlack;
                this.cpliLength = (int)(dummyDuration);
                // CPLI = (length + smallest slack) / length. A 4800-minute length (10 days at 8
                // hours) with slack -960 gives 3840 / 4800 = 0.8; zero slack gives exactly 1.
                this.cpliScore = (float)((cpliLength + smallestSlack) / cpliLength);

                // The dummy is removed so the analysed plan keeps no extra task after a successful
                // measurement.
                dummy.Delete();
            }
            else
            {
                // A read-only project cannot take the dummy task, so CPLI stays -1 and this text
                // explains why.
                CPLIErrorText = "For this calculation, Belrovel Project Analyzer needs to direct"
                    + " Microsoft Project to create a new task. That operation was not successful. "
                    + " &nbsp;This is typically caused when the file is read-only or from a later version"
                    + " of Project.  To correct the problem, please make sure that Microsoft Project is able"
                    + " to modify the file.";
            }

            return true;
        }

        /// <summary>
        /// Applies the configured LOE filter, selects what it shows, records those UniqueIDs, then
        /// restores the all-tasks filter. The selection must come after the filter so only filtered
        /// rows are captured. With no active selection the list stays empty and no task is treated
        /// as LOE.
        /// </summary>
        private void BuildFilteredLOETaskList()
        {
            ProjectUtils.TryFilterApply(this.app, settings.LOEFilterName, false, "", "");
            ProjectUtils.TryShowAllTasks(this.app);
            this.app.SelectAll();
            this.filteredLOETasks = new List<int>();
            if (this.app.ActiveSelection != null
             && this.app.ActiveSelection.Tasks != null)
            {
                foreach (Task task in this.app.ActiveSelection.Tasks)
                {
                    this.filteredLOETasks.Add(task.UniqueID);
                }
            }
            ProjectUtils.TryApplyAllTasksFilter(this.app);
        }

        /// <summary>
        /// NotMapped never marks LOE. TaskInFilter checks the snapshot from
        /// BuildFilteredLOETaskList. The other modes compare the configured field through
        /// ValueMatches, as a flag when the mapping is FlagFieldTrue.
        /// </summary>
        private bool IsLOETask(Task task)
        {
            if (settings.LOEMappingRelationship == MappingRelationship.NotMapped)
            {
                return false;
            }
            bool isLOE = false;
            if (settings.LOEMappingRelationship == MappingRelationship.TaskInFilter)
            {
                if (filteredLOETasks != null && filteredLOETasks.Contains(task.UniqueID))
                {
                    isLOE = true;
                }
            }
            else
            {
                // e.g. settings.LOEMappingRelationship == MappingRelationship.TextFieldTrue
                //  or  settings.LOEMappingRelationship == MappingRelationship.FlagFieldTrue
                if (ValueMatches(task, settings.LOEFieldName, settings.LOEMappingRelationship == MappingRelationship.FlagFieldTrue, settings.LOEFieldValue))
                {
                    isLOE = true;
                }
            }
            return isLOE;
        }

        /// <summary>
        /// fieldName must be a CriteriaFieldType member name, or Enum.Parse throws
        /// ArgumentException. Flag mode returns the field's boolean value; text mode needs exact,
        /// case-sensitive equality with textComparison.
        /// </summary>
        private bool ValueMatches(Task task, string fieldName, bool flagField, string textComparison)
        {
            CriteriaUtils u = new CriteriaUtils();
            CriteriaFieldType fieldType = (CriteriaFieldType)
                System.Enum.Parse(typeof(CriteriaFieldType), fieldName);

            double ndata = 0;
            bool bdata = false;
            string sdata = "";
            int idata = 0;
            DateTime ddata = DateTime.MinValue;

            ProjectUtils.GetProjectFieldValue(fieldType, task, out ndata, out sdata, out bdata, out idata, out ddata);
            bool match = false;
            if (flagField)
            {
                match = bdata;
            }
            else
            {
                if (sdata == textComparison)
                {
                    match = true;
                }
            }
            return match;
        }


        /// <summary>
        /// Only forwards to the worker, so it does nothing when no worker was given.
        /// </summary>
        private void UpdateProgress(int progress)
        {
            if (worker != null)
            {
                worker.ReportProgress(progress);
            }
        }

        /// <summary>
        /// Counts MFO, MSO, SNLT and FNLT as hard constraints and bumps the matching counter. As
        /// soon as possible, as late as possible, SNET and FNET return false.
        /// </summary>
        private bool haveHardConstraint(Task task)
        {
            int constraintType = ProjectUtils.ParseProjectInt(task.ConstraintType);

            /* PJ_CON_AsSoonAsPossible = 0,
                PJ_CON_AsLateAsPossible = 1,
                PJ_CON_MustStartOn = 2,
                PJ_CON_MustFinishOn = 3,
                PJ_CON_StartNoEarlierThan = 4,
                PJ_CON_StartNoLaterThan = 5,
                PJ_CON_FinishNoEarlierThan = 6,
                PJ_CON_FinishNoLaterThan = 7
                */
            switch (constraintType)
            {
                case (int)PjConstraintType.pjMFO:
                    this.mfotasks++;
                    return true;

                case (int)PjConstraintType.pjMSO:
                    this.msotasks++;
                    return true;

                case (int)PjConstraintType.pjSNLT:
                    this.snlttasks++;
                    return true;

                case (int)PjConstraintType.pjFNLT:
                    this.fnlttasks++;
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The num* counters return 0 before the first calculate, when the dictionaries are still
        /// null.
        /// </summary>
        public int numTotalTasks()
        {
            if (this.totalTasks != null)
            {
                return this.totalTasks.Count;
            }
            return 0;
        }

        public int numCompleteTasks()
        {
            if (this.completeTasks != null)
            {
                return this.completeTasks.Count;
            }
            return 0;
        }

        public int numIncompleteTasks()
        {
            if (this.incompleteTasks != null)
            {
                return this.incompleteTasks.Count;
            }
            return 0;
        }

        public int numBaselineTasks()
        {
            if (this.baselinedAsCompleteTasks != null)
            {
                return this.baselinedAsCompleteTasks.Count;
            }
            return 0;
        }

        /// <summary>
        /// totalLinks is only assigned after a completed task walk; lead and lag counts are reset
        /// at the start of each run.
        /// </summary>
        public int numTotalLinks()
        {
            return this.totalLinks;
        }

        public int numTotalLeads()
        {
            return this.totalLeads;
        }

        public int numTotalLags()
        {
            return this.totalLags;
        }

        public int messageCount()
        {
            if (this.messages == null) return 0;
            return this.messages.Count;
        }

        /// <summary>
        /// Null before the first calculate, unlike messageCount, which returns 0 then.
        /// </summary>
        public List<string> Messages { get { return this.messages; } }

        /// <summary>
        /// Every score getter maps NaN, produced by a zero denominator, to 0.
        /// </summary>
        public float MissingLogicScore
        {
            get
            {
                if (this.missingLogicScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.missingLogicScore; 
            }
        }

        /// <summary>
        /// The dictionary getters hand out the live dictionaries, null before calculate. The next
        /// calculate clears them in place, so references the caller holds change too.
        /// </summary>
        public Dictionary<int, Task> MissingLogicTasks
        {
            get
            {
                return this.missingLogicTasks;
            }
        }

        public Dictionary<int, Task> HaveLeadTasks
        {
            get
            {
                return this.haveLeadTasks;
            }
        }

        public Dictionary<int, Task> HaveLagTasks
        {
            get
            {
                return this.haveLagTasks;
            }
        }
        public float HaveLagScore
        {
            get
            {
                if (this.haveLagScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.haveLagScore;
            }
        }

        public float HaveLeadScore
        {
            get
            {
                if (this.haveLeadScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.haveLeadScore;
            }
        }

        public Dictionary<int, Task> RelTypeTasks
        {
            get
            {
                return this.relTypeTasks;
            }
        }
        /// <summary>
        /// Only the exact uppercase codes match; any other string returns 0.
        /// </summary>
        public int getLinksByType(string linkType)
        {
            switch (linkType)
            {
                case "FS":
                    return this.fslinks;
                case "FF":
                    return this.fflinks;
                case "SS":
                    return this.sslinks;
                case "SF":
                    return this.sflinks;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Counts come from haveHardConstraint and cover incomplete total tasks only; unknown codes
        /// return 0.
        /// </summary>
        public int getCountByConstraint(string type)
        {
            switch (type)
            {
                case "MFO":
                    return this.mfotasks;
                case "MSO":
                    return this.msotasks;
                case "SNLT":
                    return this.snlttasks;
                case "FNLT":
                    return this.fnlttasks;
                default:
                    return 0;
            }
        }

        public float FSScore
        {
            get
            {
                if (this.fsScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.fsScore; 
            }
        }

        public float FFSSScore
        {
            get
            {
                if (this.ffssScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.ffssScore; 
            }
        }

        public float SFScore
        {
            get
            {
                if (this.sfScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.sfScore; 
            }
        }

        public Dictionary<int, Task> HardConstraintTasks
        {
            get
            {
                return this.hardConstraintTasks;
            }
        }

        public float HardConstraintScore
        {
            get
            {
                if (this.hardConstraintScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.hardConstraintScore;
            }
        }

        public Dictionary<int, Task> HighFloatTasks
        {
            get
            {
                return this.highFloatTasks;
            }
        }

        public Dictionary<int, Task> NegativeFloatTasks
        {
            get
            {
                return this.negativeFloatTasks;
            }
        }

        public float HighFloatScore
        {
            get
            {
                if (this.highFloatScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.highFloatScore;
            }
        }

        public float NegativeFloatScore
        {
            get
            {
                if (this.negativeFloatScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.negativeFloatScore;
            }
        }

        public Dictionary<int, Task> HighDurationTasks
        {
            get
            {
                return this.highDurationTasks;
            }
        }

        public float HighDurationScore
        {
            get
            {
                if (this.highDurationScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.highDurationScore;
            }
        }

        public Dictionary<int, Task> InvalidForecastDatesTasks
        {
            get
            {
                return this.invalidForecastDatesTasks;
            }
        }

        public Dictionary<int, Task> InvalidActualDatesTasks
        {
            get
            {
                return this.invalidActualDatesTasks;
            }
        }

        public float InvalidForecastDatesScore
        {
            get
            {
                if (this.invalidForecastDatesScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.invalidForecastDatesScore;
            }
        }
        public float InvalidActualDatesScore
        {
            get
            {
                if (this.invalidActualDatesScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.invalidActualDatesScore;
            }
        }

        public Dictionary<int, Task> NoAssignedResourcesTasks
        {
            get
            {
                 return this.noAssignedResourcesTasks;
            }
        }

        public float NoAssignedResourcesScore
        {
            get
            {
                if (this.noAssignedResourcesScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.noAssignedResourcesScore;
            }
        }

        public Dictionary<int, Task> MissedTasks
        {
            get
            {
                return this.missedTasks;
            }
        }

        public float MissedTasksScore
        {
            get
            {
                if (this.missedTasksScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.missedTasksScore;
            }
        }

        public Dictionary<int, Task> TraditionalBEITasks
        {
            get
            {
                return this.traditionalBEITasks;
            }
        }

        public Dictionary<int, Task> RevisedBEITasks
        {
            get
            {
                return this.revisedBEITasks;
            }
        }

        public float TraditionalBEIScore
        {
            get
            {
                if (this.traditionalBEIScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.traditionalBEIScore; 
            }
        }

        public float RevisedBEIScore
        {
            get
            {
                if (this.revisedBEIScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.revisedBEIScore; 
            }
        }

        /// <summary>
        /// Reflects the last milestone reached, so after an early return it shows how far the run
        /// got.
        /// </summary>
        public int AmountCompleted { get { return amountCompleted; } }


        public float CpliScore 
        {
            get
            {
                if (this.cpliScore.IsANumber() == false)
                {
                    return 0;
                }
                return this.cpliScore;
            }
        }

        /// <summary>
        /// In minutes; negative when the critical path is behind.
        /// </summary>
        public int CpliFloat
        {
            get
            {
                return this.cpliFloat;
            }
        }

        /// <summary>
        /// Converts minutes to working days: 960 / (60 * 8) = 2. A zero HoursPerDay yields 0.
        /// </summary>
        public float CpliFloatInDays
        {
            get
            {
                float days = 0;
                if (this.project.HoursPerDay != 0)
                {
                    days = (float)(this.cpliFloat / (60 * this.project.HoursPerDay));
                }
                return days;
            }
        }

        public int CpliLength
        {
            get
            {
                return this.cpliLength;
            }
        }

        /// <summary>
        /// Dummy duration converted the same way: 4800 minutes at 8 hours per day gives 10.
        /// </summary>
        public float CpliLengthInDays
        {
            get
            {
                float days = 0;
                if (this.project.HoursPerDay != 0)
                {
                    days = (float)(this.cpliLength / (60 * this.project.HoursPerDay));
                }
                return days;
            }
        }

        /// <summary>
        /// The latest early finish among critical linked tasks, paired with LatestFinishTask.
        /// </summary>
        public DateTime LatestFinish
        {
            get
            {
                return this.latestFinish;
            }
        }

        public Task LatestFinishTask
        {
            get
            {
                return this.latestFinishTask;
            }
        }
    }
}
