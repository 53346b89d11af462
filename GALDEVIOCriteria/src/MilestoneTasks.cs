/*
 * Measures how much of the schedule is milestones. It counts the tasks
 * CriteriaUtils.IsMilestoneTask accepts, as a percentage of all non-null tasks, summaries
 * included. PerformCalculation resets the fields, scans the list once and stores the score, the
 * counts and the matched UniqueIDs for the getters.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class MilestoneTasks : ISPACriteria
    {
        private string lastError = "";
        private int matchCount;
        /// <summary>
        /// Every non-null task from the last run, with no type filter.
        /// </summary>
        private int totalCount;
        private float score;
        /// <summary>
        /// UniqueIDs of milestone tasks, returned by reference from GetMarkedTasks.
        /// </summary>
        private List<string> markedTasks = new List<string>();

        #region ISPACriteria Members

        public string CriteriaName()
        {
            return "Milestone Tasks";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "The schedule should be primarily made up of discrete tasks that have work associated with them."
                   + " Summaries and Milestones are needed for reporting and program tracking but should not be the majority of the line items.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{8B0874BA-4695-4815-867D-43648423BEE7}";
        }

        /// <summary>
        /// Always returns true; the result is kept in the fields.
        /// </summary>
        public bool PerformCalculation(List<IBelrovelTask> tasks, ProjectInformation projectInformation)
        {
            bool retVal = true;

            // Reset first so earlier runs do not inflate the counts.
            Reset();
            CriteriaUtils utils = new CriteriaUtils();

            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    if (utils.IsMilestoneTask(task))
                    {
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }
                    // Incremented for each non-null task, milestone or not, so the denominator is
                    // the whole list minus null entries.
                    ++totalCount;
                }
            }
            // Example: 5 milestones in 40 tasks gives 5f / 40 * 100 = 12.5. An empty or all-null
            // list leaves the score at 0.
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
        /// No inputs; GetInputs returns null and SetInputs does nothing.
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
        /// Lower is better, with Left 20 and Middle 30 in percent.
        /// </summary>
        public ScoringStructure GetDefaultScoring()
        {
            ScoringStructure defaultScoring = new ScoringStructure();
            defaultScoring.GradeType = GradingType.LowerIsBetter;
            defaultScoring.Left = 20;
            defaultScoring.Middle = 30;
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
