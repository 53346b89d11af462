/*
 * Scores a schedule by how many non-milestone, non-summary tasks are shorter than 5 days, as a
 * percentage of effort tasks. PerformCalculation resets the stored results, then makes one pass
 * over the task list. In that pass, a duration test from CriteriaUtils fills the match count and
 * marked UniqueIDs, while IsEffortTask fills the total. The percentage is saved in a field, and
 * the getters read it and the counts until the next Reset or calculation.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class Duration5Days : ISPACriteria
    {
        /// <summary>
        /// Returned by LastError and cleared to empty on every Reset.
        /// </summary>
        private string lastError = "";
        private int matchCount;
        /// <summary>
        /// Denominator from the last run: tasks accepted by IsEffortTask, counted apart from the
        /// duration test.
        /// </summary>
        private int totalCount;
        private float score;
        /// <summary>
        /// UniqueIDs of short tasks; GetMarkedTasks returns this list itself, so it changes when
        /// the instance is reset or recalculated.
        /// </summary>
        private List<string> markedTasks = new List<string>();

        #region ISPACriteria Members

        public string CriteriaName()
        {
            return "Duration < 5 Days";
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
                      "Calculation is tasks with a duration of less than 5 days as a percentage of effort tasks.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{42F6FE7C-37DA-484f-BAC5-705192CB8B21}";
        }

        /// <summary>
        /// Always returns true; the counts, score and marked list are the real output.
        /// </summary>
        public bool PerformCalculation(List<IBelrovelTask> tasks, ProjectInformation projectInformation)
        {
            bool retVal = true;

            // Clearing first means each call describes only the list it is given.
            Reset();
            CriteriaUtils utils = new CriteriaUtils();

            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    // LessThan with 5 means exactly 5 days does not match. Milestones and
                    // summaries are excluded here but not from the effort-task test below.
                    if (utils.DurationEvaluation(task, DurationUnits.Days, DurationEvalutator.LessThan,
                                                 5, projectInformation.DayDuration) &&
                        !utils.IsMilestoneTask(task) &&
                        !task.Summary)
                    {
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }
                    // The total is counted for each non-null effort task whether or not it matched
                    // above.
                    if (utils.IsEffortTask(task, projectInformation.DayDuration))
                    {
                        ++totalCount;
                    }
                }
            }
            // Example: 8 short tasks among 40 effort tasks gives 8f / 40 * 100 = 20. With no
            // effort tasks the score stays 0 instead of dividing by zero.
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
        /// Takes no inputs; GetInputs returns null rather than an empty list.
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
        /// Lower is better, with Left 25 and Middle 35 in percent. These are looser bounds than the
        /// 20-day criterion's 5 and 10.
        /// </summary>
        public ScoringStructure GetDefaultScoring()
        {
            ScoringStructure defaultScoring = new ScoringStructure();
            defaultScoring.GradeType = GradingType.LowerIsBetter;
            defaultScoring.Left = 25;
            defaultScoring.Middle = 35; 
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
