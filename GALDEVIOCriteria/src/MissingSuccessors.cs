/*
 * Measures unfinished tasks that CriteriaUtils reports as missing successors, as a percentage of
 * unfinished non-summary tasks. A task counts as unfinished when its ActualFinish equals
 * DateTime.MinValue, the value the code treats as no recorded finish. PerformCalculation resets
 * the fields and makes one pass to fill the numerator, the denominator and the marked UniqueIDs.
 * It then stores the score for the getters.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class MissingSuccessors : ISPACriteria
    {
        /// <summary>
        /// Returned by LastError and set back to empty by Reset.
        /// </summary>
        private string lastError = "";
        private int matchCount;
        /// <summary>
        /// Unfinished non-summary tasks from the last run; the denominator.
        /// </summary>
        private int totalCount;
        private float score;
        /// <summary>
        /// UniqueIDs of flagged tasks, handed out by reference.
        /// </summary>
        private List<string> markedTasks = new List<string>();

        public string CriteriaName()
        {
            return "Missing Successors";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "" +
                   "Almost every task should have a successor, with a few exceptions like the end of project milestone." +
                   "\r\n\r\n" +
                   "The question to ask is: 'If the output of the task's effort does not go to anyone else," +
                   " why are we doing the work?'" +
                   "\r\n\r\n" +
                   "The calculation is tasks that are missing successors as a percentage of incomplete tasks &amp; milestones.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{8D2852AE-4DC5-45e5-BE00-305AA31D00D9}";
        }

        /// <summary>
        /// Always returns true; outcomes are read through the getters.
        /// </summary>
        public bool PerformCalculation(List<IBelrovelTask> tasks, ProjectInformation projectInformation)
        {
            bool retVal = true;

            // Clears the previous run before counting.
            Reset();
            CriteriaUtils utils = new CriteriaUtils();

            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    // Matches come from the same unfinished tasks as the total.
                    if (utils.IsMissingSuccessors(task) &&
                        task.ActualFinish == System.DateTime.MinValue)
                    {
                        // Reached only for unfinished tasks the utility flags. Unlike the total
                        // below, this test does not filter out summary rows.
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }

                    // Denominator: every task without an actual finish, excluding summary rows.
                    // Milestones stay in.
                    if (task.ActualFinish == System.DateTime.MinValue &&
                        !task.Summary)
                    {
                        ++totalCount;
                    }
                }
            }
            // Example: 4 flagged among 50 unfinished tasks gives 4f / 50 * 100 = 8. No unfinished
            // tasks leaves the score at 0.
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
        /// No inputs; GetInputs returns null.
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
        /// Lower is better; Left 2 and Middle 6 percent are tighter bounds than the duration
        /// criteria use.
        /// </summary>
        public ScoringStructure GetDefaultScoring()
        {
            ScoringStructure defaultScoring = new ScoringStructure();
            defaultScoring.GradeType = GradingType.LowerIsBetter;
            defaultScoring.Left = 2;
            defaultScoring.Middle = 6;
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
    }
}
