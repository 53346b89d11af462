using System;
using System.Reflection;

namespace GALDEVIOCommon
{
    /// <summary>
    /// The task rules the criteria are built from. Durations are in minutes and a day lasts
    /// dayDuration hours; a date of DateTime.MinValue means the task has none.
    /// </summary>
    public class CriteriaUtils
    {
        public bool IsActualFinishBeforeStart(IBelrovelTask task)
        {
            return task.ActualStart != DateTime.MinValue && task.ActualFinish != DateTime.MinValue &&
                   task.ActualFinish < task.ActualStart;
        }

        /// <summary>
        /// A task that carries work: not a summary or milestone, and at least one working day long.
        /// </summary>
        public bool IsEffortTask(IBelrovelTask task, double dayDuration)
        {
            return !task.Summary && !IsMilestoneTask(task) && task.Duration >= dayDuration * 60;
        }

        public bool IsIncompleteTask(IBelrovelTask task)
        {
            return !task.Summary && PctLT100(task);
        }

        public bool IsIncompleteCriticalTask(IBelrovelTask task)
        {
            return IsIncompleteTask(task) && task.Critical;
        }

        public bool IsMissingSuccessors(IBelrovelTask task)
        {
            return !task.Summary && string.IsNullOrWhiteSpace(task.Successors);
        }

        public bool IsMissingPredecessors(IBelrovelTask task)
        {
            return !task.Summary && string.IsNullOrWhiteSpace(task.Predecessors);
        }

        public bool IsMilestoneTask(IBelrovelTask task)
        {
            return task.Milestone;
        }

        /// <summary>
        /// Compares the task's duration, in the given units, with amount. A week is 5 working
        /// days, a month 20 and a year 260.
        /// </summary>
        public bool DurationEvaluation(IBelrovelTask task, DurationUnits units, DurationEvalutator evaluator, double amount, double dayDuration)
        {
            double days = task.Duration / (dayDuration * 60);
            double duration;
            switch (units)
            {
                case DurationUnits.Minutes: duration = task.Duration; break;
                case DurationUnits.Hours: duration = task.Duration / 60; break;
                case DurationUnits.Weeks: duration = days / 5; break;
                case DurationUnits.Months: duration = days / 20; break;
                case DurationUnits.Years: duration = days / 260; break;
                default: duration = days; break;
            }

            switch (evaluator)
            {
                case DurationEvalutator.GreaterThan: return duration > amount;
                case DurationEvalutator.LessThan: return duration < amount;
                default: return duration == amount;
            }
        }

        public bool PctEqZero(IBelrovelTask task)
        {
            return task.PercentComplete == 0;
        }

        public bool PctLT100(IBelrovelTask task)
        {
            return task.PercentComplete < 100;
        }

        /// <summary>
        /// Reads the task value named by field into the reference of its kind: numbers, text,
        /// flags, whole numbers or dates. The others are left as they are.
        /// </summary>
        public void GetFieldValue(CriteriaFieldType field, IBelrovelTask task, ref double doubleVal, ref string stringVal, ref bool boolVal, ref int intVal, ref DateTime dateVal)
        {
            PropertyInfo property = typeof(IBelrovelTask).GetProperty(field.ToString());
            object value = property == null ? null : property.GetValue(task, null);
            if (value is double) doubleVal = (double)value;
            else if (value is string) stringVal = (string)value;
            else if (value is bool) boolVal = (bool)value;
            else if (value is int) intVal = (int)value;
            else if (value is DateTime) dateVal = (DateTime)value;
        }
    }
}
