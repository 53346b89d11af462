/*
 * Flags unfinished work tasks whose total slack meets a configurable comparison, and reports them
 * as a percentage of incomplete tasks. The comparison operator and day count live in the inputs
 * list. The constructor fills that list with defaults, SetInputs can replace it, and
 * PerformCalculation reads it by name on every run. SlackConditionMet turns the day count into
 * minutes using the project's day length and applies the operator to the task's TotalSlack.
 * Results stay in fields for the getters until the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALDEVIOCommon;

namespace GALDEVIOCriteria
{
    public class SlackTasks : ISPACriteria
    {
        private string lastError = "";
        private int matchCount;
        private int totalCount;
        private float score;
        private List<string> markedTasks = new List<string>();
        /// <summary>
        /// Named settings that PerformCalculation looks up through their InputName.
        /// </summary>
        private List<CriteriaInput> inputs;

        /// <summary>
        /// The defaults compare with LessThan against 20 days, so out of the box tasks with under
        /// 20 days of slack are flagged, negative slack included.
        /// </summary>
        public SlackTasks()
        {
            inputs = new List<CriteriaInput>();
            inputs.Add(new CriteriaInput("Comparison", CriteriaInputType.Operator, CriteriaOperatorType.LessThan));
            inputs.Add(new CriteriaInput("Days", CriteriaInputType.Integer, 20));
            inputs.Add(new CriteriaInput("Actual Finish = NA", CriteriaInputType.Boolean, false));
        }

        public string CriteriaName()
        {
            return "Slack Tasks";
        }

        public string Author()
        {
            return CriteriaGlobals.Author;
        }

        public string Description()
        {
            return "All schedules should have a reasonably small amount of slack or float." +
                   " Large positive or negative slack values may indicate a poorly constructed" +
                   " schedule. Large negative slack indicates a logic error or a program that" +
                   " is no longer on track to meet its commitment dates. Large positive slack" +
                   " may indicate poor or missing logic.";
        }

        public string Version()
        {
            return CriteriaGlobals.CriteriaVersion;
        }

        public string id()
        {
            return "{B4D315F2-E6DC-4427-89CA-2CE8AD47C4C2}";
        }

        public bool PerformCalculation(List<IBelrovelTask> tasks, ProjectInformation projectInformation)
        {
            bool retVal = true;
            // Fallbacks if the inputs lack a Comparison or Days entry: EqualTo against 0 days.
            int days = 0;
            CriteriaOperatorType operatorType = CriteriaOperatorType.EqualTo;


            //This test wants to get the days and operator from inputs so it can do the comparison.
            foreach (CriteriaInput input in inputs)
            {
                // Matching is by exact name; if the list holds a name twice, the later entry wins.
                if (input.InputName == "Comparison")
                {
                    operatorType = (CriteriaOperatorType)input.InputValue;
                }
                if (input.InputName == "Days")
                {
                    days = (int)input.InputValue;
                }
            }
            // Reset follows the input scan and precedes the task loop, so the counts start from
            // zero on each run.
            Reset();
            CriteriaUtils utils = new CriteriaUtils();

            foreach (IBelrovelTask task in tasks)
            {
                if (task != null)
                {
                    bool isMilestone = utils.IsMilestoneTask(task);
                    bool isSummary = task.Summary;
                    System.DateTime actF = task.ActualFinish;
                    // Summaries, milestones and tasks with an actual finish are skipped before
                    // SlackConditionMet is called, so their slack is never evaluated.
                    if (!isSummary &&
                        !isMilestone &&
                        actF == System.DateTime.MinValue &&
                        SlackConditionMet(utils, task, days, operatorType, projectInformation.DayDuration))
                    {
                        ++matchCount;
                        markedTasks.Add(task.UniqueID);
                    }
                    // The denominator comes from IsIncompleteTask and does not apply the summary
                    // and milestone filters used above.
                    if (utils.IsIncompleteTask(task))
                    {
                        ++totalCount;
                    }
                }
            }

            // Example: 9 flagged among 45 incomplete tasks gives 9f / 45 * 100 = 20. With no
            // incomplete tasks the score stays 0.
            if (totalCount > 0)
                score = ((float)matchCount / totalCount) * 100;

            return retVal;
        }

        /// <summary>
        /// Returns false for NaN slack and for any operator the switch does not list.
        /// </summary>
        private bool SlackConditionMet(CriteriaUtils utils, IBelrovelTask task, int days, CriteriaOperatorType opType, double durationDay)
        {
            bool retVal = false;
            double taskSlack = task.TotalSlack;

            // NaN compares false under every operator except NotEqual, where it compares true;
            // returning early keeps NaN slack from matching under any operator.
            if (Double.IsNaN(taskSlack) == true)
            {
                return retVal;
            }

            // Example: 20 days with DayDuration 8 gives 20 * 8 * 60 = 9600, which is compared
            // against TotalSlack as a count of minutes.
            double slackValue = days * durationDay * 60;  //this is in minutes

            switch (opType)
            {
                // EqualTo and NotEqual compare doubles exactly, so slack a fraction of a minute
                // off the target counts as unequal.
                case CriteriaOperatorType.EqualTo:
                    if (taskSlack == slackValue)
                        retVal = true;
                    break;
                case CriteriaOperatorType.GreaterThan:
                    if (taskSlack > slackValue)
                        retVal = true;
                    break;
                case CriteriaOperatorType.GreaterThanOrEqualTo:
                    if (taskSlack >= slackValue)
                        retVal = true;
                    break;
                case CriteriaOperatorType.LessThan:
                    if (taskSlack < slackValue)
                        retVal = true;
                    break;
                case CriteriaOperatorType.LessThanOrEqualTo:
                    if (taskSlack <= slackValue)
                        retVal = true;
                    break;
                case CriteriaOperatorType.NotEqual:
                    if (taskSlack != slackValue)
                        retVal = true;
                    break;
                default:
                    break;
            }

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

        public bool HasInputs()
        {
            return true;
        }
        /// <summary>
        /// Returns the live list, so edits to its entries take effect on the next
        /// PerformCalculation.
        /// </summary>
        public List<CriteriaInput> GetInputs()
        {
            return this.inputs;
        }

        /// <summary>
        /// A null argument keeps the current list; otherwise the caller's list is stored by
        /// reference, not copied.
        /// </summary>
        public void SetInputs(List<CriteriaInput> inputs)
        {
            if (inputs != null)
                this.inputs = inputs;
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
