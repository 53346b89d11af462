/*
 * Scores a schedule by how many non-milestone, non-summary tasks run longer than 20 days, as a
 * percentage of effort tasks. PerformCalculation first clears earlier results through Reset. It
 * then walks the task list once, counting matches and the effort-task total with separate
 * CriteriaUtils tests, and stores the percentage. GetScore, GetMatched, GetTotal and
 * GetMarkedTasks only read that stored state, so they reflect the most recent calculation.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class Duration20Days : ISPACriteria
    {
        /// <summary>
        /// Returned by LastError; Reset sets it back to empty through ResetLastError.
        /// </summary>
        private string lastError = "";
        private int matchCount;
        /// <summary>
        /// Denominator: tasks that IsEffortTask accepted in the last run. It is tested apart from
        /// the match test, so a task can count here without matching.
        /// </summary>
        private int totalCount;
        private float score;
        /// <summary>
        /// UniqueIDs of matched tasks in list order. GetMarkedTasks hands out this same list, so a
        /// caller holding it sees it emptied by the next Reset.
        /// </summary>
        private List<string> markedTasks = new List<string>();

        #region ISPACriteria Members

        public string CriteriaName()
        {
            return "Duration > 20 Days";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "" +
                   "Task durations should generally be between 5 and 20 working days." +
                   "\r\n" + "\r\n" +
                     "Too much detail can make the schedule unreadable, unmaintainable, and ultimately " +
                      "unusable as a management tool. Too little detail can make the schedule little more" +
                      " than window dressing. Sufficient detail must exist to clearly identify all the key" +
                      " deliverables and must contain enough information to know what state the project is in" +
                      " at any given point in time." +
                      "\r\n" + "\r\n" +
                      "Industry consensus is that near term tasks should be a week to a month in length." +
                      " When less than a week, you will spend more time maintaining and updating the schedule" +
                      " than is practical. When more than a month, you will not be able to get an accurate" +
                      " estimate of progress and forecasted completion dates." +
                      "\r\n" + "\r\n" +
                      "Calculation is tasks with a duration of greater than 20 days as a percentage of effort tasks.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{5C42D6CE-7539-42c1-BE17-E34C45497130}";
        }

        /// <summary>
        /// Always returns true; callers read the outcome through the getters, not the return value.
        /// </summary>
        public bool PerformCalculation(List<IBelrovelTask> tasks, ProjectInformation projectInformation)
        {
            bool retVal = true;
            CriteriaUtils utils = new CriteriaUtils();

            // Reset runs before the loop so repeated calls on one instance do not add onto the
            // previous counts.
            Reset();

            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    // Milestones and summary rows never match, whatever their length. The
                    // project's day length is passed so the duration can be judged in days.
                    if (utils.DurationEvaluation(task, DurationUnits.Days, DurationEvalutator.GreaterThan, 
                                                 20, projectInformation.DayDuration) &&
                        !utils.IsMilestoneTask(task) && 
                        !task.Summary)
                    {
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }
                    // Checked for every non-null task, matched or not, so the score is matches
                    // over effort tasks.
                    if (utils.IsEffortTask(task, projectInformation.DayDuration))
                    {
                        ++totalCount;
                    }
                }
            }
            // With no effort tasks the division is skipped and the score stays 0. The float cast
            // avoids integer division: 3 matches of 12 effort tasks gives 3f / 12 * 100 = 25,
            // where int division would give 0.
            if (totalCount > 0)
                score = ((float)matchCount / totalCount) * 100;

            return retVal;
        }

        public float GetScore()
        {
            return score;
        }

        public int GetMatched()
        {
            return matchCount;
        }

        public int GetTotal()
        {
            return totalCount;
        }

        public List<string> GetMarkedTasks()
        {
            return markedTasks;
        }

        public void Reset()
        {
            ResetLastError();
            markedTasks.Clear();
            score = 0;
            matchCount = 0;
            totalCount = 0;
        }

        public string LastError()
        {
            return lastError;
        }

        private void ResetLastError()
        {
            lastError = "";
        }

        /// <summary>
        /// No configurable inputs: GetInputs returns null and SetInputs ignores what it is given.
        /// </summary>
        public bool HasInputs()
        {
            return false;
        }
        public List<CriteriaInput> GetInputs()
        {
            return null;
        }

        public void SetInputs(List<CriteriaInput> inputs)
        {
        }

        /// <summary>
        /// Lower percentages grade better; Left 5 and Middle 10 are in the same percentage units
        /// that GetScore returns.
        /// </summary>
        public ScoringStructure GetDefaultScoring()
        {
            ScoringStructure defaultScoring = new ScoringStructure();
            defaultScoring.GradeType = GradingType.LowerIsBetter;
            defaultScoring.Left = 5;
            defaultScoring.Middle = 10;
            defaultScoring.Right = 0;
            return defaultScoring;
        }

        public string AdditionalInformation()
        {
            return "";
        }

        public ScoreType CriteriaScoreType()
        {
            return ScoreType.Percentage;
        }
        #endregion
    }
}
