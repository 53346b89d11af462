/*
 * Scores each selected criterion against each project's extracted tasks and collects the results.
 * PerformScore keeps only the criteria that the selected reports reference, then calls
 * ScoreCriteria once per criterion and project. It stores each result in both Scores and
 * ScoresByProject, reports progress to an optional BackgroundWorker, and stops early on cancel.
 * ScoreCriteria either counts tasks through a named schedule filter using the task provider, or
 * hands the tasks to a criteria plug-in found through CriteriaPluginManager. Results are read from
 * the engine's properties after PerformScore returns true.
 */
using System;
using System.Collections.Generic;
using GALDEVIOInternal.Objects;
using System.ComponentModel;
using System.Linq;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using PluginManager;

namespace GALDEVIOInternal
{
    public class ScoringEngine
    {
        private List<IBelrovelTask> tasks;
        private List<ReportSetItem> reports;
        private BackgroundWorker worker;

        private Dictionary<string, Criteria> criteriaDictionary;

        private SPLog log = null;

        private ScoringInputItems scoringInputs = null;

        /// <summary>
        /// Always the first registered task provider. Only the filter-based path of ScoreCriteria
        /// uses it.
        /// </summary>
        private ITaskProvider projectTaskProvider;

        public List<IBelrovelTask> Tasks
        {
            get
            {
                if (tasks == null)
                {
                    tasks = new List<IBelrovelTask>();
                }
                return tasks;
            }
        }

        public bool HadError { get; set; }

        public string LastError { get; set; }

        /// <summary>
        /// Maps project name to criterion FilterId to score. PerformScore replaces it with a fresh
        /// dictionary on every call.
        /// </summary>
        public Dictionary<string, Dictionary<string, Score>> Scores { get; private set; }


        /// <summary>
        /// One list per project, in scoring order. Like Scores, PerformScore replaces it with a
        /// fresh dictionary on every call.
        /// </summary>
        private Dictionary<string, List<Score>> scoresByProject;

        public Dictionary<string, List<Score>> ScoresByProject
        {
            get
            {
                if (scoresByProject == null)
                {
                    scoresByProject = new Dictionary<string, List<Score>>();
                }

                return scoresByProject;
            }
        }

        /// <summary>
        /// Requires at least one task provider; an empty provider list makes the index throw.
        /// Without a worker, progress reports and cancel checks are skipped.
        /// </summary>
        public ScoringEngine()
        {
            // We need to look up the plugin by ID so that we only load each plugin once.
            projectTaskProvider = TaskProviderPluginManager.Instance.GetTaskProviderList()[0];
        }

        public ScoringEngine(BackgroundWorker worker)
        {
            // We need to look up the plugin by ID so that we only load each plugin once.
            projectTaskProvider = TaskProviderPluginManager.Instance.GetTaskProviderList()[0];

            this.worker = worker;
        }

        /// <summary>
        /// Only this constructor sets a log, so engines built with the other two write no log
        /// lines.
        /// </summary>
        public ScoringEngine(BackgroundWorker worker, SPLog log)
        {
            // We need to look up the plugin by ID so that we only load each plugin once.
            projectTaskProvider = TaskProviderPluginManager.Instance.GetTaskProviderList()[0];
            this.worker = worker;
            this.log = log;
        }

        /// <summary>
        /// Scores the tasks in each working folders
        /// </summary>
        public bool PerformScore(ScoringInputItems scoringInputs)
        {
            this.scoringInputs = scoringInputs;

            ResetError();
            UpdateWorkerProgress(0, "", "Initializing scoring...");

            // Empty the tasks list incase it was previously used
            Tasks.Clear();

            reports = scoringInputs.ReportItems;

            criteriaDictionary = new Dictionary<string, Criteria>();
            Dictionary<string, Criteria> allCriteria = new Dictionary<string, Criteria>();
            Scores = new Dictionary<string, Dictionary<string, Score>>();
            scoresByProject = new Dictionary<string, List<Score>>();
            // Get all of the unique criteria that we support

            // get all criteria that could be supported.
            foreach (var item in scoringInputs.CriteriaList)
            {
                // Add throws ArgumentException if two criteria share a FilterId.
                allCriteria.Add(item.FilterId, item);
            }

            // filter the criteria down to just the criteriaid that are selected in the report.
            foreach (var item in reports)
            {
                // Reports nest three levels deep. Each report's CriteriaId is matched against the
                // FilterId keys. A criterion referenced by several reports is kept once, and
                // references to criteria that no longer exist are dropped without notice.
                foreach (var subReport in item.ReportItems)
                {
                    foreach (var report in subReport.ReportItems)
                    {
                        if (!criteriaDictionary.ContainsKey(report.CriteriaId))
                        {
                            // Be sure filter exists (in case it has been deleted)
                            if (allCriteria.ContainsKey(report.CriteriaId))
                                criteriaDictionary.Add(report.CriteriaId, allCriteria[report.CriteriaId]);
                        }
                    }
                }
            }


            // Rebuild list with all and validated filters
            int progressCounter = 1;

            // Replaces the list with the tasks of all projects flattened into one. Only the Tasks
            // property exposes this list; scoring itself uses the per-project lists.
            tasks = scoringInputs.ExtractedTasksByProject.SelectMany(p => p.Value).ToList();

            foreach (var criteria in criteriaDictionary.Values)
            {
                // Checked once per criterion, so a cancel takes effect before the next criterion
                // starts. Results already produced stay in Scores and ScoresByProject.
                if (CheckForCancel())
                {
                    HadError = true;
                    LastError = "Cancelled";
                    return false;
                }

                // The counter starts at 1, so each report already counts the criterion about to be
                // scored. For example, with 4 criteria the reports are 25, 50, 75 and 100.
                double progress = (double)progressCounter / criteriaDictionary.Count;
                progress *= 100;
                UpdateWorkerProgress((int)progress, criteria.Name, "Scoring");
                // give the user some time to see the status - just incase
                System.Threading.Thread.Sleep(100);

                foreach (var project in scoringInputs.ExtractedTasksByProject.Keys)
                {
                    List<IBelrovelTask> projectTasks = scoringInputs.ExtractedTasksByProject[project];
                    // ProjectInfo must hold every key of ExtractedTasksByProject, or the indexer
                    // throws KeyNotFoundException.
                    ProjectInformation projInfo = scoringInputs.ProjectInfo[project];
                    List<Score> scoreList = null;

                    if (ScoresByProject.ContainsKey(project))
                    {
                        scoreList = scoresByProject[project];
                    }
                    else
                    {
                        // ScoresByProject is different then Scores.
                        // ScoresByProject can contain multiple scores for the same criteria id
                        // Seperate from Scores because it used certain places withint the code such as ExportDataUtils
                        scoreList = new List<Score>();
                        ScoresByProject.Add(project, scoreList);
                    }

                    // The filter-based path counts on the active plan, so this plan is made active first.
                    projectTaskProvider.SetActiveProject(project);
                    var score = ScoreCriteria(criteria, projectTasks, projInfo);

                    scoreList.Add(score);

                    if (!Scores.ContainsKey(project))
                    {
                        Scores.Add(project, new Dictionary<string, Score>());
                    }

                    // This Add cannot collide: each criterion in criteriaDictionary came from
                    // allCriteria under its own FilterId, and Scores is fresh for this run.
                    Scores[project].Add(criteria.FilterId, score);
                }

                progressCounter++;
            }

            UpdateWorkerProgress(100, "", "Scoring completed successfully");
            return true;
        }

        /// <summary>
        /// Builds a new Score for one criterion and one project's tasks. On the plug-in path, a
        /// missing plug-in is reported through ErrorText, and a failed calculation leaves the score
        /// at its defaults; neither case throws.
        /// </summary>
        public Score ScoreCriteria(Criteria criteria, List<IBelrovelTask> tasks, ProjectInformation projectInfo)
        {
            Score score = new Score();

            if (criteria.ScoringSource == ScoringSource.ProjectFile)
            {
                // The provider works on the part of each UniqueID after the last '|', so an ID
                // ending in "|42" becomes "42". The ToDictionary below throws if two tasks share a
                // UniqueID.
                List<string> stringTaskIDs = tasks.Select(p => p.UniqueID.Substring(p.UniqueID.LastIndexOf('|') + 1)).ToList();
                // performance enhancement... this used to be done in ScoreCustomCriteria at the foreach loop.
                Dictionary<string, IBelrovelTask> taskLookup = tasks.ToDictionary(t => t.UniqueID, t => t);

                if (!string.IsNullOrEmpty(criteria.FilterName))
                {
                    // Matched comes from the named filter. The matching IDs are then read back
                    // straight after this count, and the lines below depend on that order.
                    score.Matched = projectTaskProvider.CountByFilter(criteria.FilterName, stringTaskIDs);

                    // This is a hack to get the current filtered IDs..  (optimization needed)
                    var matchedIDs = ProjectUtils.GetCurrentlyFilteredIDs();
                    // The prefix comes from the first task, so an empty task list throws here, and
                    // all tasks are taken to share that prefix. For example, prefix P and ID 42
                    // rebuild to "P|42", which must be in taskLookup or the indexer throws.
                    var prefix = tasks[0].UniqueID.Substring(0, tasks[0].UniqueID.LastIndexOf('|'));
                    foreach (var id in matchedIDs)
                    {
                        var fullId = prefix + "|" + id.ToString();
                        var task = taskLookup[fullId];
                        score.MatchedIds.Add(fullId);
                        score.MatchedTasks.Add(TaskInformation.FromTask(task));
                    }
                    // Total defaults to the count under the "All Tasks" filter and is replaced
                    // below when AllFilterName is set. When FilterName is empty, Matched keeps its
                    // default and no tasks are listed.
                    score.Total = projectTaskProvider.CountByFilter("All Tasks", stringTaskIDs);
                    score.Raw = score.Matched;
                }

                if (!string.IsNullOrEmpty(criteria.AllFilterName))
                {
                    score.Total = projectTaskProvider.CountByFilter(criteria.AllFilterName, stringTaskIDs);
                }

                score.CriteriaId = criteria.FilterId;
                score.computePercent();
            }
            else
            {
                GALDEVIOInternal.Objects.CriteriaPluginManager pluginManager = GALDEVIOInternal.Objects.CriteriaPluginManager.Instance;

                ISPACriteria criteriaPlugin = pluginManager.GetCriteriaById(criteria.CriteriaId);
                if (criteriaPlugin == null)
                {
                    score.ErrorText = "Error loading scoring plugin.  ID: " + criteria.CriteriaId + " for criteria " + criteria.Name;
                }
                else
                {
                    // These writes change the Criteria object passed in, so afterwards the
                    // caller's criterion carries the plug-in's score type and default scale.
                    criteria.ScoreType = criteriaPlugin.CriteriaScoreType();

                    ScoringStructure rule = criteriaPlugin.GetDefaultScoring();
                    criteria.ScaleLeft = rule.ScaleLeft;
                    criteria.ScaleRight = rule.ScaleRight;

                    if (criteriaPlugin.HasInputs())
                    {
                        var inputs = criteriaPlugin.GetInputs();
                        // Saved inputs are used only when their count matches the plug-in's. For
                        // example, if the plug-in now has 3 inputs and the criterion was saved
                        // with 2, the plug-in's own inputs are used.
                        if (inputs.Count != criteria.CriteriaInputs.Count)
                        {
                            // The criteria was likely edited since it was configured.
                            inputs = criteriaPlugin.GetInputs();
                        }
                        else
                        {
                            inputs = criteria.CriteriaInputs;
                        }
                        criteriaPlugin.SetInputs(inputs);
                    }

                    

                    WriteLogLine(LogType.Info, "Calling PerformCalculation");
                    // When the calculation returns false, nothing below runs and the score keeps
                    // its defaults.
                    if (criteriaPlugin.PerformCalculation(tasks, projectInfo))
                    {
                        WriteLogLine(LogType.Info, "PerformCalculation completed successfully");
                        score.Matched = criteriaPlugin.GetMatched();
                        score.Total = (criteriaPlugin.GetTotal());

                        // Percent and Raw both take the plug-in's score value.
                        score.Percent = criteriaPlugin.GetScore();

                        score.Raw = criteriaPlugin.GetScore();
                        score.CriteriaId = criteria.FilterId;
                        score.MatchedIds = criteriaPlugin.GetMarkedTasks().ToList();

                        // Keeps only the tasks whose UniqueID the plug-in marked, each cast to
                        // BelrovelTaskBase. A task of any other type throws InvalidCastException.
                        var matchedTasks = tasks.Where(t => score.MatchedIds.Contains(t.UniqueID)).Cast<BelrovelTaskBase>().ToList();
                        foreach (var item in matchedTasks)
                        {
                            score.MatchedTasks.Add(new TaskInformation()
                                                            {
                                                                TaskName = item.Name,
                                                                UniqueIdentifier = item.UniqueID,
                                                                Duration = item.Duration,
                                                                StartDate = item.Start,
                                                                TaskId = item.ID,
                                                                FinishDate = item.Finish,
                                                                Predecessors = item.Predecessors,
                                                                ResourceNames = item.ResourceNames
                                                            });
                        }

                        string additionalInformation = criteriaPlugin.AdditionalInformation();
                        if (!string.IsNullOrEmpty(additionalInformation))
                        {
                            score.AdditionalInformation = additionalInformation;
                        }
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// Does nothing without a worker. With a worker, WorkerReportsProgress must be set or
        /// ReportProgress throws InvalidOperationException. The ScoringProgress object arrives as
        /// UserState in the ProgressChanged handler.
        /// </summary>
        public void UpdateWorkerProgress(Int32 percent, string taskName, string statusText)
        {
            if (worker != null)
            {
                var progress = new ScoringProgress();
                progress.TaskName = taskName;
                progress.StatusText = statusText;
                worker.ReportProgress(percent, progress);
            }
        }

        /// <summary>
        /// Checks to see if the user has cancelled the process
        /// </summary>
        /// <returns>True if the user has request a cancel, false otherwise</returns>
        private bool CheckForCancel()
        {
            bool cancel = false;

            // Always false when the engine has no worker, so such runs cannot be cancelled.
            if (worker != null && worker.CancellationPending)
            {
                cancel = true;
            }

            return cancel;
        }

        private void ResetError()
        {
            HadError = false;
            LastError = "";
        }


        private void WriteLogLine(LogType logType, string text)
        {
            if (log != null)
            {
                log.WriteLogLine(logType, text);
            }
        }
    }

    /// <summary>
    /// Payload sent with each progress report: the name of the criterion being scored and a status
    /// line.
    /// </summary>
    public class ScoringProgress
    {

        public string TaskName { get; set; }

        public string StatusText { get; set; }
    }



}
