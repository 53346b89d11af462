/*
 * Finds tasks whose actual finish precedes their actual start, as judged by
 * CriteriaUtils.IsActualFinishBeforeStart, and also expresses them as a percentage of effort
 * tasks. PerformCalculation resets the fields, scans the list once and saves the score, the match
 * count and the marked UniqueIDs for the getters. CriteriaScoreType reports TaskCount, which pairs
 * with the Ideal grading set in GetDefaultScoring.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class FinishBeforeStartTasks : ISPACriteria
    {
        private string lastError = "";
        /// <summary>
        /// Numerator and denominator from the last run; only Reset and PerformCalculation change
        /// them.
        /// </summary>
        private int matchCount;
        private int totalCount;
        private float score;
        /// <summary>
        /// UniqueIDs of flagged tasks, returned by reference from GetMarkedTasks.
        /// </summary>
        private List<string> markedTasks = new List<string>();

        public string CriteriaName()
        {
            return "Actual Finish Before Actual Start";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "An actual finish date should never be before an actual start date." +
                   "\r\n\r\n" +
                   "Calculation is tasks with actual finish dates before the actual start dates as a" +
                   " percentage of effort tasks.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{412F29BA-5A84-48e0-8717-0EBD2BECE04F}";
        }

        /// <summary>
        /// Always returns true; results are left in the fields.
        /// </summary>
        public bool PerformCalculation(List<IBelrovelTask> tasks,
                                       ProjectInformation projectInformation)
        {
            bool retVal = true;

            // Clearing first keeps one instance reusable across runs.
            Reset();

            CriteriaUtils utils = new CriteriaUtils();
            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    // No summary or milestone exclusion here: any non-null task the utility flags
                    // is matched.
                    if (utils.IsActualFinishBeforeStart(task))
                    {
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }
                    // The total uses its own test, so a flagged task that is not an effort task
                    // raises the match count without raising the total.
                    if (utils.IsEffortTask(task, projectInformation.DayDuration))
                    {
                        ++totalCount;
                    }
                }
            }

            // Skips the division when there are no effort tasks, leaving the score at 0. For
            // example, 2 flagged of 50 effort tasks gives 2f / 50 * 100 = 4.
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
        /// Has no inputs; GetInputs answers null and SetInputs discards its argument.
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
        /// A target range of 0 to 1 fits the match count that a TaskCount criterion is graded on.
        /// </summary>
        public ScoringStructure GetDefaultScoring()
        {
            ScoringStructure defaultScoring = new ScoringStructure();
            defaultScoring.GradeType = GradingType.Ideal;
            defaultScoring.Left = 0;
            defaultScoring.Middle = 1;
            defaultScoring.Right = 0;
            return defaultScoring;
        }

        public string AdditionalInformation()
        {
            return "";
        }

        public ScoreType CriteriaScoreType()
        {
            return ScoreType.TaskCount;
        }
    }
}
