/*
 * Measures the share of incomplete tasks that are critical. PerformCalculation resets prior
 * results and walks the tasks once, using two CriteriaUtils tests: IsIncompleteCriticalTask for
 * the numerator and IsIncompleteTask for the denominator. The percentage, both counts and the
 * matched UniqueIDs stay in fields until the next Reset or calculation, and the getters read them
 * from there.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class IncompleteCriticalTasks : ISPACriteria
    {
        private string lastError = "";
        private int matchCount;
        /// <summary>
        /// Incomplete tasks seen in the last run; the denominator of the score.
        /// </summary>
        private int totalCount;
        private float score;
        /// <summary>
        /// UniqueIDs of incomplete critical tasks; the getter returns this list itself.
        /// </summary>
        private List<string> markedTasks = new List<string>();

        public string CriteriaName()
        {
            return "Incomplete Critical Tasks";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "The Critical Path is one of the most important areas of the program schedule. It is" +
                   " usually the most difficult, time-consuming, and technically challenging portion" +
                      " of the schedule. It should represent a small portion of the overall program" +
                      " schedule." +
                      "\r\n" +
                      "\r\n" +
                      "This score measures the percent of all incomplete tasks that are critical.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{524E04BA-9243-44de-9C6E-692998D91DA5}";
        }

        /// <summary>
        /// Always returns true; read the outcome through GetScore and the other getters.
        /// </summary>
        public bool PerformCalculation(List<IBelrovelTask> tasks, ProjectInformation projectInformation)
        {
            bool retVal = true;

            // Reset comes first so the counts describe only this task list.
            Reset();
            CriteriaUtils utils = new CriteriaUtils();

            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    // The two tests are evaluated independently, so one task can add to both
                    // counters in the same pass.
                    if (utils.IsIncompleteCriticalTask(task))
                    {
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }
                    if (utils.IsIncompleteTask(task))
                    {
                        ++totalCount;
                    }
                }
            }
            // Example: 6 critical among 40 incomplete tasks gives 6f / 40 * 100 = 15. With no
            // incomplete tasks the score stays 0 instead of dividing by zero.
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
        /// Lower is better; Left 15 and Middle 25 are percentages in the units GetScore returns.
        /// </summary>
        public ScoringStructure GetDefaultScoring()
        {
            ScoringStructure defaultScoring = new ScoringStructure();
            defaultScoring.GradeType = GradingType.LowerIsBetter;
            defaultScoring.Left = 15;
            defaultScoring.Middle = 25;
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
