/*
 * Finds tasks that have not started even though every predecessor is done, and reports them as a
 * percentage of all non-summary tasks. PerformCalculation first indexes the tasks by UniqueID. It
 * also builds a TaskDependencyHelper, whose Predecessors map gives the list of predecessor
 * UniqueIDs for a task's UniqueID. A second pass counts each non-summary task in the total and
 * checks its predecessors through the index. The score, counts and marked UniqueIDs are stored for
 * the getters.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class PredsCompleteNotStarted : ISPACriteria
    {
        private string lastError = "";
        private int matchCount;
        private int totalCount;
        private float score;
        private List<string> markedTasks = new List<string>();

        public string CriteriaName()
        {
            return "Predecessors Complete Task Not Started";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "Schedule progress should drive the end dates of the program. Not scheduling forward or" +
                   " leaving incomplete work in the past does not allow for a true picture of the project" +
                   " status and projected end date.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{8368B679-A677-4251-BE49-49FFA82D3342}";
        }

        public bool PerformCalculation(List<IBelrovelTask> tasks, ProjectInformation projectInformation)
        {
            bool retVal = true;
            Reset();
            CriteriaUtils utils = new CriteriaUtils();
            // Built from the same list and day length; its Predecessors map is looked up by the
            // task's UniqueID string.
            TaskDependencyHelper helper = new TaskDependencyHelper(tasks, projectInformation.DayDuration);
            // Maps UniqueID to task so predecessor IDs from the helper can be resolved back to
            // tasks.
            Dictionary<string, IBelrovelTask> taskById = new Dictionary<string, IBelrovelTask>();

            foreach(IBelrovelTask task in tasks)
            {
                // Dictionary.Add throws ArgumentException if two tasks share a UniqueID, so the
                // IDs must be unique.
                if (task != null)
                    taskById.Add(task.UniqueID.ToString(), task);
            }

            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    if (!task.Summary)
                    {
                        // Every non-summary task enters the denominator before any predecessor
                        // test, so tasks without predecessors still lower the score.
                        ++totalCount;
                        // Tasks that CriteriaUtils reports as missing predecessors can never
                        // match.
                        if (!utils.IsMissingPredecessors(task))
                        {
                            bool predecessorsComplete = true;
                            // Only tasks at zero percent complete that also appear in the helper's
                            // map are examined; all others stay unmatched.
                            if (utils.PctEqZero(task) && 
                                helper.Predecessors.ContainsKey(task.UniqueID.ToString()))
                            {
                                List<string> predecessorIDs = helper.Predecessors[task.UniqueID.ToString()];
                                foreach (string predecessor in predecessorIDs)
                                {
                                    // The indexer throws KeyNotFoundException if a predecessor ID
                                    // is not among the non-null tasks indexed above.
                                    IBelrovelTask predecessorTask = taskById[predecessor];
                                    // One predecessor under 100 percent is enough to rule the task
                                    // out, so the loop stops there. An empty predecessor list
                                    // leaves the flag true, and the task matches.
                                    if (utils.PctLT100(predecessorTask))
                                    {
                                        predecessorsComplete = false;
                                        break;
                                    }
                                }
                                if (predecessorsComplete)
                                {
                                    ++matchCount;
                                    markedTasks.Add(task.UniqueID);
                                }
                            }
                        }
                    }
                }
            }

            // Example: 3 matches among 60 non-summary tasks gives 3f / 60 * 100 = 5. With no
            // non-summary tasks the score stays 0.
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
        /// Lower is better, with Left 10 and Middle 15 in percent.
        /// </summary>
        public ScoringStructure GetDefaultScoring()
        {
            ScoringStructure defaultScoring = new ScoringStructure();
            defaultScoring.GradeType = GradingType.LowerIsBetter;
            defaultScoring.Left = 10;
            defaultScoring.Middle = 15;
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
