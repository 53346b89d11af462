/*
 * Counts tasks that have an actual start or an actual finish recorded, depending on the Started
 * and Finished switches in its inputs, as a percentage of all non-null tasks. Its settings sit in
 * an eight-entry inputs list that the constructor fills and SetInputs can replace.
 * PerformCalculation reads that list by position, not by name. Unlike the other criteria, it takes
 * only a task list and does not implement ISPACriteria. Results stay in fields for the getters.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class TaskStartFinishedState
    {
        private float score;
        private int matchCount;
        private int totalCount;
        private string lastError = "";
        private List<string> markedTasks = new List<string>();
        private string additionalInformation = "";
        /// <summary>
        /// Positional settings: the two Within and two Days entries share names, so only their
        /// order in the list tells start settings from finish settings.
        /// </summary>
        private List<CriteriaInput> inputs;

        /// <summary>
        /// The defaults leave both Started and Finished off, so a fresh instance matches no task
        /// until the inputs are changed.
        /// </summary>
        public TaskStartFinishedState()
        {
            inputs = new List<CriteriaInput>();
            inputs.Add(new CriteriaInput("Started", CriteriaInputType.Boolean, false));
            inputs.Add(new CriteriaInput("Finished", CriteriaInputType.Boolean, false));
            inputs.Add(new CriteriaInput("Starts", CriteriaInputType.Boolean, true));
            inputs.Add(new CriteriaInput("Within", CriteriaInputType.Operator, CriteriaOperatorType.GreaterThan));
            inputs.Add(new CriteriaInput("Days", CriteriaInputType.Integer, 0));
            inputs.Add(new CriteriaInput("Finishes", CriteriaInputType.Boolean, false));
            inputs.Add(new CriteriaInput("Within", CriteriaInputType.Operator, CriteriaOperatorType.GreaterThan));
            inputs.Add(new CriteriaInput("Days", CriteriaInputType.Integer, 0));
        }

        public string CriteriaName()
        {
            return "Task Start Finished State";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "Represents tasks that have started or finished (based on inputs) or are starting or finishing within the number of days specified.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{03A1384F-98B4-4cfc-BC28-839A4C97FC29}";
        }

        public string LastError()
        {
            return lastError;
        }

        /// <summary>
        /// Reset is not called, so the counts and marked tasks keep adding up across calls unless
        /// the caller resets first.
        /// </summary>
        public bool PerformCalculation(List<IBelrovelTask> tasks)
        {
            // Values pass through their string form, so a boolean stored as the text True or False
            // works as well as a bool.
            bool checkStarted = System.Convert.ToBoolean(inputs[0].InputValue.ToString());
            bool checkFinished = System.Convert.ToBoolean(inputs[1].InputValue.ToString());
            bool checkStarts = System.Convert.ToBoolean(inputs[2].InputValue.ToString());
            // Position 4 holds the start Days and position 3 its Within operator; positions 7 and
            // 6 repeat this for finishes. A replacement list with fewer than eight entries makes
            // this indexing throw ArgumentOutOfRangeException.
            int numberOfStartDays = System.Convert.ToInt32(inputs[4].InputValue.ToString(), 10);
            CriteriaOperatorType operatorStarts = (CriteriaOperatorType)inputs[3].InputValue;
            bool checkFinishes = System.Convert.ToBoolean(inputs[5].InputValue.ToString());
            int numberOfFinishDays = System.Convert.ToInt32(inputs[7].InputValue.ToString(), 10);
            CriteriaOperatorType operatorFinishes = (CriteriaOperatorType)(inputs[6].InputValue);
            bool found;

            foreach (IBelrovelTask task in tasks)
            {
                // Cleared for each task so one match does not carry over to the next.
                found = false;
                if (task != null)
                {
                    //if the tasks has started or finished
                    if (checkStarted && 
                        task.ActualStart != System.DateTime.MinValue)
                    {
                        found = true;
                    }
                    // A task with both dates set is still counted once, because both tests only
                    // set the same flag.
                    if (checkFinished &&
                        task.ActualFinish != System.DateTime.MinValue)
                    {
                        found = true;
                    }
                    if (found)
                    {
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }
                    // Every non-null task is in the denominator, matched or not.
                    ++totalCount;
                }
            }

            // Example: 12 matches in 48 tasks gives 12f / 48 * 100 = 25. The score is a percentage
            // even though CriteriaScoreType reports TaskCount.
            if (totalCount > 0)
                score = ((float)matchCount / totalCount) * 100;
            return true;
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

        public bool HasInputs()
        {
            return true;
        }

        public List<CriteriaInput> GetInputs()
        {
            return inputs;
        }

        /// <summary>
        /// Null keeps the current list; a new list must keep the eight-entry order that
        /// PerformCalculation indexes.
        /// </summary>
        public void SetInputs(List<CriteriaInput> inputs)
        {
            if (inputs != null)
                this.inputs = inputs;
        }

        /// <summary>
        /// Lower is better, with Left 25 and Middle 35.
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
            return ScoreType.TaskCount;
        }

        private void ResetLastError()
        {
            lastError = "";
        }
    }
}
