/*
 * Wraps access to a running Microsoft Project instance through the Office interop: it converts
 * task field values into typed outputs, lists and applies task filters, opens files, and reads the
 * active project and selection. GetProjectFieldValue maps each CriteriaFieldType to one task
 * property and one of five out values. It uses the Parse helpers to turn COM values that may be
 * null, empty or "NA" into fixed fallbacks. Every Try method shares one retry loop: the COM call
 * repeats while it fails with one of two COM error codes, sleeping between attempts, and the
 * result is an error string that is empty on success. Several static entry points get their
 * application object from pculib.PCUtil.LaunchProject on each call; the rest take it as a
 * parameter, and the instance members keep one in app.
 */
using Microsoft.Office.Interop.MSProject;
using GALDEVIOCommon;
using GALDEVIOInternal.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace GALDEVIOInternal
{
    /// <summary>
    /// An instance calls LaunchProject through its own PCUtil at construction and keeps the result
    /// in app for GetFilterList. Every other member is static and works either on an application
    /// object passed in or on one it obtains itself.
    /// </summary>
    public class ProjectUtils
    {
        /// <summary>
        /// Set by the constructor and set again by GetFilterList whenever it is null; only instance
        /// methods read it.
        /// </summary>
        private _MSProject app;
        /// <summary>
        /// Kept so that GetFilterList can call LaunchProject again through the same object when app
        /// is null.
        /// </summary>
        pculib.PCUtil pcUtil;
        private object missing = System.Type.Missing;
        /// <summary>
        /// Attempt count used by every Try overload that does not take one. Because it is public
        /// and static, changing it affects all callers in the process. With the default wait, a
        /// call that stays busy takes about 10 x 1000 ms = 10 s before it reports a timeout.
        /// </summary>
        public static int defaultRetries = 10;
        /// <summary>
        /// Milliseconds slept after each busy failure, as passed to Thread.Sleep.
        /// </summary>
        public static int defaultDurationBetweenRetries = 1000;
        
        /// <summary>
        /// Launching happens in the constructor, so creating a ProjectUtils already talks to
        /// Project. An exception from LaunchProject is not caught and propagates out of the
        /// constructor.
        /// </summary>
        public ProjectUtils()
        {
            pcUtil = new pculib.PCUtil();
            app = pcUtil.LaunchProject();
        }

        public static double ParseProjectDouble(object obj)
        {
            double value = 0;

            // The empty check is made on ToString(), so any object whose text is empty also yields
            // 0 without reaching Convert.
            if (obj != null && obj.ToString() != "")
            {
                value = Convert.ToDouble(obj);
            }

            return value;
        }

        /// <summary>
        /// Null maps to false; otherwise Convert.ToBoolean applies. A nonzero number gives true,
        /// the strings "True" and "False" parse without regard to case, and other text throws
        /// FormatException.
        /// </summary>
        public static bool ParseProjectBool(object boolValue)
        {
            bool returnValue = false;

            if (boolValue != null)
            {
                returnValue = Convert.ToBoolean(boolValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Null maps to -1 rather than 0, so a missing value stays distinct from a real zero.
        /// Convert.ToInt32 rounds a double to the nearest even integer at .5, so 2.5 gives 2 and
        /// 3.5 gives 4. A value outside the Int32 range throws OverflowException.
        /// </summary>
        public static int ParseProjectInt(object intValue)
        {
            int returnValue = -1;

            if (intValue != null)
            {
                returnValue = Convert.ToInt32(intValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Null and the exact string "NA" both map to DateTime.MinValue, the same value
        /// GetProjectFieldValue starts dateTimeVal from. The comparison is case-sensitive, so only
        /// "NA" is treated as empty. Other values are converted with Convert.ToDateTime under the
        /// current culture, and text that is not a date throws FormatException.
        /// </summary>
        public static DateTime ParseProjectDate(object date)
        {
            DateTime returnValue = DateTime.MinValue;

            if (date != null && date.ToString() != "NA")
            {
                returnValue = Convert.ToDateTime(date);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the task property chosen by fieldType into exactly one of the five outputs and
        /// leaves the other four at their starting values, so the caller must know from the field
        /// type which output to read. Most numeric fields go to doubleVal, flags and yes/no fields
        /// to boolVal, enum-like values to intVal, dates to dateTimeVal, and text, IDs and a few
        /// object-valued fields to stringVal. The result is false only for a field type with no
        /// case below.
        /// </summary>
        public static bool GetProjectFieldValue(CriteriaFieldType fieldType, Task task,
            out double doubleVal, out string stringVal, out bool boolVal, out int intVal, out DateTime dateTimeVal)
        {
            bool valid = true;

            // These starting values are what the caller sees in every output the chosen case does
            // not set. doubleVal starts at -1, but ParseProjectDouble returns 0 for null or empty
            // text, so an empty Number1 reads as 0, not -1.
            doubleVal = -1;
            stringVal = "";
            boolVal = false;
            intVal = -1;
            dateTimeVal = DateTime.MinValue;

            switch (fieldType)
            {
                case CriteriaFieldType.ACWP:
                    // ACWP is unboxed with a direct cast rather than ParseProjectDouble, so the
                    // COM value must be a boxed double. Null, or a boxed value of another type,
                    // throws instead of giving 0.
                    doubleVal = (double)task.ACWP;
                    break;
                case CriteriaFieldType.BCWP:
                    doubleVal = ParseProjectDouble(task.BCWP);
                    break;
                case CriteriaFieldType.BCWS:
                    doubleVal = ParseProjectDouble(task.BCWS);
                    break;
                case CriteriaFieldType.Cost1:
                    doubleVal = ParseProjectDouble(task.Cost1);
                    break;
                case CriteriaFieldType.Cost2:
                    doubleVal = ParseProjectDouble(task.Cost2);
                    break;
                case CriteriaFieldType.Cost3:
                    doubleVal = ParseProjectDouble(task.Cost3);
                    break;
                case CriteriaFieldType.Cost4:
                    doubleVal = ParseProjectDouble(task.Cost4);
                    break;
                case CriteriaFieldType.Cost5:
                    doubleVal = ParseProjectDouble(task.Cost5);
                    break;
                case CriteriaFieldType.Cost6:
                    doubleVal = ParseProjectDouble(task.Cost6);
                    break;
                case CriteriaFieldType.Cost7:
                    doubleVal = ParseProjectDouble(task.Cost7);
                    break;
                case CriteriaFieldType.Cost8:
                    doubleVal = ParseProjectDouble(task.Cost8);
                    break;
                case CriteriaFieldType.Cost9:
                    doubleVal = ParseProjectDouble(task.Cost9);
                    break;
                case CriteriaFieldType.Cost10:
                    doubleVal = ParseProjectDouble(task.Cost10);
                    break;
                case CriteriaFieldType.ActualCost:
                    doubleVal = ParseProjectDouble(task.ActualCost);
                    break;
                case CriteriaFieldType.ActualDuration:
                    doubleVal = ParseProjectDouble(task.ActualDuration);
                    break;
                case CriteriaFieldType.ActualFinish:
                    // Dates pass through ParseProjectDate. A task whose date reads "NA" therefore
                    // leaves dateTimeVal at DateTime.MinValue, the same as the starting value.
                    dateTimeVal = ParseProjectDate(task.ActualFinish);
                    break;
                case CriteriaFieldType.ActualOvertimeCost:
                    doubleVal = ParseProjectDouble(task.ActualOvertimeCost);
                    break;
                case CriteriaFieldType.ActualOvertimeWork:
                    doubleVal = ParseProjectDouble(task.ActualOvertimeWork);
                    break;
                case CriteriaFieldType.ActualStart:
                    dateTimeVal = ParseProjectDate(task.ActualStart);
                    break;
                case CriteriaFieldType.ActualWork:
                    doubleVal = ParseProjectDouble(task.ActualWork);
                    break;
                case CriteriaFieldType.BaselineCost:
                    doubleVal = ParseProjectDouble(task.BaselineCost);
                    break;
                case CriteriaFieldType.BaselineDuration:
                    doubleVal = ParseProjectDouble(task.BaselineDuration);
                    break;
                case CriteriaFieldType.BaselineDurationEstimated:
                    // Direct bool cast, so the value must be a boxed bool and null throws here;
                    // fields read through ParseProjectBool give false instead.
                    boolVal = (bool)task.BaselineDurationEstimated;
                    break;
                case CriteriaFieldType.BaselineFinish:
                    dateTimeVal = ParseProjectDate(task.BaselineFinish);
                    break;
                case CriteriaFieldType.BaselineStart:
                    dateTimeVal = ParseProjectDate(task.BaselineStart);
                    break;
                case CriteriaFieldType.BaselineWork:
                    // Like ACWP, this is a direct unboxing cast that requires a boxed double.
                    doubleVal = (double)task.BaselineWork;
                    break;
                case CriteriaFieldType.ConstraintDate:
                    dateTimeVal = ParseProjectDate(task.ConstraintDate);
                    break;
                case CriteriaFieldType.ConstraintType:
                    // ParseProjectInt gives -1 for null, which matches the intVal starting value.
                    // A null ConstraintType therefore cannot be told apart from an output that was
                    // never set.
                    intVal = ParseProjectInt(task.ConstraintType);
                    break;
                case CriteriaFieldType.Contact:
                    // Contact and the other object-valued fields read this way (CV, Deadline, the
                    // hyperlink fields and VAC) go to stringVal through ToString after a null
                    // check. A null value leaves stringVal as the empty string.
                    if (task.Contact != null)
                    {
                        stringVal = task.Contact.ToString();
                    }
                    break;
                case CriteriaFieldType.CostVariance:
                    doubleVal = ParseProjectDouble(task.CostVariance);
                    break;
                case CriteriaFieldType.Created:
                    dateTimeVal = ParseProjectDate(task.Created);
                    break;
                case CriteriaFieldType.Critical:
                    // Direct bool cast, as with BaselineDurationEstimated.
                    boolVal = (bool)task.Critical;
                    break;
                case CriteriaFieldType.CV:
                    if (task.CV != null)
                    {
                        stringVal = task.CV.ToString();
                    }
                    break;
                case CriteriaFieldType.Date1:
                    dateTimeVal = ParseProjectDate(task.Date1);
                    break;
                case CriteriaFieldType.Date2:
                    dateTimeVal = ParseProjectDate(task.Date2);
                    break;
                case CriteriaFieldType.Date3:
                    dateTimeVal = ParseProjectDate(task.Date3);
                    break;
                case CriteriaFieldType.Date4:
                    dateTimeVal = ParseProjectDate(task.Date4);
                    break;
                case CriteriaFieldType.Date5:
                    dateTimeVal = ParseProjectDate(task.Date5);
                    break;
                case CriteriaFieldType.Date6:
                    dateTimeVal = ParseProjectDate(task.Date6);
                    break;
                case CriteriaFieldType.Date7:
                    dateTimeVal = ParseProjectDate(task.Date7);
                    break;
                case CriteriaFieldType.Date8:
                    dateTimeVal = ParseProjectDate(task.Date8);
                    break;
                case CriteriaFieldType.Date9:
                    dateTimeVal = ParseProjectDate(task.Date9);
                    break;
                case CriteriaFieldType.Date10:
                    dateTimeVal = ParseProjectDate(task.Date10);
                    break;
                case CriteriaFieldType.Deadline:
                    // Deadline is returned as its ToString text in stringVal rather than parsed
                    // into dateTimeVal like the other dates. Its format therefore follows the COM
                    // value's own string form.
                    if (task.Deadline != null)
                    {
                        stringVal = task.Deadline.ToString();
                    }
                    break;
                case CriteriaFieldType.Duration1:
                    doubleVal = ParseProjectDouble(task.Duration1);
                    break;
                case CriteriaFieldType.Duration2:
                    doubleVal = ParseProjectDouble(task.Duration2);
                    break;
                case CriteriaFieldType.Duration3:
                    doubleVal = ParseProjectDouble(task.Duration3);
                    break;
                case CriteriaFieldType.Duration4:
                    doubleVal = ParseProjectDouble(task.Duration4);
                    break;
                case CriteriaFieldType.Duration5:
                    doubleVal = ParseProjectDouble(task.Duration5);
                    break;
                case CriteriaFieldType.Duration6:
                    doubleVal = ParseProjectDouble(task.Duration6);
                    break;
                case CriteriaFieldType.Duration7:
                    doubleVal = ParseProjectDouble(task.Duration7);
                    break;
                case CriteriaFieldType.Duration8:
                    doubleVal = ParseProjectDouble(task.Duration8);
                    break;
                case CriteriaFieldType.Duration9:
                    doubleVal = ParseProjectDouble(task.Duration9);
                    break;
                case CriteriaFieldType.Duration10:
                    doubleVal = ParseProjectDouble(task.Duration10);
                    break;
                case CriteriaFieldType.DurationEstimated1:
                    // The DurationEstimatedN criteria read the task's DurationNEstimated
                    // properties; the number sits in a different place in the two names.
                    boolVal = ParseProjectBool(task.Duration1Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated2:
                    boolVal = ParseProjectBool(task.Duration2Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated3:
                    boolVal = ParseProjectBool(task.Duration3Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated4:
                    boolVal = ParseProjectBool(task.Duration4Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated5:
                    boolVal = ParseProjectBool(task.Duration5Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated6:
                    boolVal = ParseProjectBool(task.Duration6Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated7:
                    boolVal = ParseProjectBool(task.Duration7Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated8:
                    boolVal = ParseProjectBool(task.Duration8Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated9:
                    boolVal = ParseProjectBool(task.Duration9Estimated);
                    break;
                case CriteriaFieldType.DurationEstimated10:
                    boolVal = ParseProjectBool(task.Duration10Estimated);
                    break;
                case CriteriaFieldType.DurationVariance:
                    doubleVal = ParseProjectDouble(task.DurationVariance);
                    break;
                case CriteriaFieldType.EarlyFinish:
                    dateTimeVal = ParseProjectDate(task.EarlyFinish);
                    break;
                case CriteriaFieldType.EarlyStart:
                    dateTimeVal = ParseProjectDate(task.EarlyStart);
                    break;
                case CriteriaFieldType.EffortDriven:
                    boolVal = ParseProjectBool(task.EffortDriven);
                    break;
                case CriteriaFieldType.Estimated:
                    boolVal = ParseProjectBool(task.Estimated);
                    break;
                case CriteriaFieldType.Finish:
                    dateTimeVal = ParseProjectDate(task.Finish);
                    break;
                case CriteriaFieldType.Finish1:
                    dateTimeVal = ParseProjectDate(task.Finish1);
                    break;
                case CriteriaFieldType.Finish2:
                    dateTimeVal = ParseProjectDate(task.Finish2);
                    break;
                case CriteriaFieldType.Finish3:
                    dateTimeVal = ParseProjectDate(task.Finish3);
                    break;
                case CriteriaFieldType.Finish4:
                    dateTimeVal = ParseProjectDate(task.Finish4);
                    break;
                case CriteriaFieldType.Finish5:
                    dateTimeVal = ParseProjectDate(task.Finish5);
                    break;
                case CriteriaFieldType.Finish6:
                    dateTimeVal = ParseProjectDate(task.Finish6);
                    break;
                case CriteriaFieldType.Finish7:
                    dateTimeVal = ParseProjectDate(task.Finish7);
                    break;
                case CriteriaFieldType.Finish8:
                    dateTimeVal = ParseProjectDate(task.Finish8);
                    break;
                case CriteriaFieldType.Finish9:
                    dateTimeVal = ParseProjectDate(task.Finish9);
                    break;
                case CriteriaFieldType.Finish10:
                    dateTimeVal = ParseProjectDate(task.Finish10);
                    break;
                case CriteriaFieldType.FinishSlack:
                    doubleVal = ParseProjectDouble(task.FinishSlack);
                    break;
                case CriteriaFieldType.FinishVariance:
                    doubleVal = ParseProjectDouble(task.FinishVariance);
                    break;
                case CriteriaFieldType.FixedCost:
                    doubleVal = ParseProjectDouble(task.FixedCost);
                    break;
                case CriteriaFieldType.FixedCostAccrual:
                    // FixedCostAccrual goes to intVal as its numeric value, so null gives -1
                    // through ParseProjectInt.
                    intVal = ParseProjectInt(task.FixedCostAccrual);
                    break;
                case CriteriaFieldType.Flag1:
                    boolVal = ParseProjectBool(task.Flag1);
                    break;
                case CriteriaFieldType.Flag2:
                    boolVal = ParseProjectBool(task.Flag2);
                    break;
                case CriteriaFieldType.Flag3:
                    boolVal = ParseProjectBool(task.Flag3);
                    break;
                case CriteriaFieldType.Flag4:
                    boolVal = ParseProjectBool(task.Flag4);
                    break;
                case CriteriaFieldType.Flag5:
                    boolVal = ParseProjectBool(task.Flag5);
                    break;
                case CriteriaFieldType.Flag6:
                    boolVal = ParseProjectBool(task.Flag6);
                    break;
                case CriteriaFieldType.Flag7:
                    boolVal = ParseProjectBool(task.Flag7);
                    break;
                case CriteriaFieldType.Flag8:
                    boolVal = ParseProjectBool(task.Flag8);
                    break;
                case CriteriaFieldType.Flag9:
                    boolVal = ParseProjectBool(task.Flag9);
                    break;
                case CriteriaFieldType.Flag10:
                    boolVal = ParseProjectBool(task.Flag10);
                    break;
                case CriteriaFieldType.Flag11:
                    boolVal = ParseProjectBool(task.Flag11);
                    break;
                case CriteriaFieldType.Flag12:
                    boolVal = ParseProjectBool(task.Flag12);
                    break;
                case CriteriaFieldType.Flag13:
                    boolVal = ParseProjectBool(task.Flag13);
                    break;
                case CriteriaFieldType.Flag14:
                    boolVal = ParseProjectBool(task.Flag14);
                    break;
                case CriteriaFieldType.Flag15:
                    boolVal = ParseProjectBool(task.Flag15);
                    break;
                case CriteriaFieldType.Flag16:
                    boolVal = ParseProjectBool(task.Flag16);
                    break;
                case CriteriaFieldType.Flag17:
                    boolVal = ParseProjectBool(task.Flag17);
                    break;
                case CriteriaFieldType.Flag18:
                    boolVal = ParseProjectBool(task.Flag18);
                    break;
                case CriteriaFieldType.Flag19:
                    boolVal = ParseProjectBool(task.Flag19);
                    break;
                case CriteriaFieldType.Flag20:
                    boolVal = ParseProjectBool(task.Flag20);
                    break;
                case CriteriaFieldType.FreeSlack:
                    doubleVal = ParseProjectDouble(task.FreeSlack);
                    break;
                case CriteriaFieldType.GroupBySummary:
                    boolVal = ParseProjectBool(task.GroupBySummary);
                    break;
                case CriteriaFieldType.Hyperlink:
                    if (task.Hyperlink != null)
                    {
                        stringVal = task.Hyperlink.ToString();
                    }
                    break;
                case CriteriaFieldType.HyperlinkAddress:
                    if (task.HyperlinkAddress != null)
                    {
                        stringVal = task.HyperlinkAddress.ToString();
                    }
                    break;
                case CriteriaFieldType.HyperlinkHREF:
                    if (task.HyperlinkHREF != null)
                    {
                        stringVal = task.HyperlinkHREF.ToString();
                    }
                    break;
                case CriteriaFieldType.HyperlinkSubAddress:
                    if (task.HyperlinkSubAddress != null)
                    {
                        stringVal = task.HyperlinkSubAddress.ToString();
                    }
                    break;
                case CriteriaFieldType.ID:
                    // ID and UniqueID are integers on the task but are returned as decimal text in
                    // stringVal; for example, 42 becomes "42".
                    stringVal = task.ID.ToString();
                    break;
                case CriteriaFieldType.IgnoreResourceCalendar:
                    boolVal = ParseProjectBool(task.IgnoreResourceCalendar);
                    break;
                case CriteriaFieldType.LateFinish:
                    dateTimeVal = ParseProjectDate(task.LateFinish);
                    break;
                case CriteriaFieldType.LateStart:
                    dateTimeVal = ParseProjectDate(task.LateStart);
                    break;
                case CriteriaFieldType.LevelIndividualAssignments:
                    boolVal = ParseProjectBool(task.LevelIndividualAssignments);
                    break;
                case CriteriaFieldType.LevelingCanSplit:
                    boolVal = ParseProjectBool(task.LevelingCanSplit);
                    break;
                case CriteriaFieldType.LevelingDelay:
                    doubleVal = ParseProjectDouble(task.LevelingDelay);
                    break;
                case CriteriaFieldType.LinkedFields:
                    boolVal = ParseProjectBool(task.LinkedFields);
                    break;
                case CriteriaFieldType.Marked:
                    boolVal = ParseProjectBool(task.Marked);
                    break;
                case CriteriaFieldType.Milestone:
                    boolVal = ParseProjectBool(task.Milestone);
                    break;
                case CriteriaFieldType.Name:
                    // Plain string properties such as Name, Notes, the outline codes and the Text
                    // fields are assigned directly, without the null check used for Contact and
                    // similar fields.
                    stringVal = task.Name;
                    break;
                case CriteriaFieldType.Notes:
                    stringVal = task.Notes;
                    break;
                case CriteriaFieldType.Number1:
                    doubleVal = ParseProjectDouble(task.Number1);
                    break;
                case CriteriaFieldType.Number2:
                    doubleVal = ParseProjectDouble(task.Number2);
                    break;
                case CriteriaFieldType.Number3:
                    doubleVal = ParseProjectDouble(task.Number3);
                    break;
                case CriteriaFieldType.Number4:
                    doubleVal = ParseProjectDouble(task.Number4);
                    break;
                case CriteriaFieldType.Number5:
                    doubleVal = ParseProjectDouble(task.Number5);
                    break;
                case CriteriaFieldType.Number6:
                    doubleVal = ParseProjectDouble(task.Number6);
                    break;
                case CriteriaFieldType.Number7:
                    doubleVal = ParseProjectDouble(task.Number7);
                    break;
                case CriteriaFieldType.Number8:
                    doubleVal = ParseProjectDouble(task.Number8);
                    break;
                case CriteriaFieldType.Number9:
                    doubleVal = ParseProjectDouble(task.Number9);
                    break;
                case CriteriaFieldType.Number10:
                    doubleVal = ParseProjectDouble(task.Number10);
                    break;
                case CriteriaFieldType.Number11:
                    doubleVal = ParseProjectDouble(task.Number11);
                    break;
                case CriteriaFieldType.Number12:
                    doubleVal = ParseProjectDouble(task.Number12);
                    break;
                case CriteriaFieldType.Number13:
                    doubleVal = ParseProjectDouble(task.Number13);
                    break;
                case CriteriaFieldType.Number14:
                    doubleVal = ParseProjectDouble(task.Number14);
                    break;
                case CriteriaFieldType.Number15:
                    doubleVal = ParseProjectDouble(task.Number15);
                    break;
                case CriteriaFieldType.Number16:
                    doubleVal = ParseProjectDouble(task.Number16);
                    break;
                case CriteriaFieldType.Number17:
                    doubleVal = ParseProjectDouble(task.Number17);
                    break;
                case CriteriaFieldType.Number18:
                    doubleVal = ParseProjectDouble(task.Number18);
                    break;
                case CriteriaFieldType.Number19:
                    doubleVal = ParseProjectDouble(task.Number19);
                    break;
                case CriteriaFieldType.Number20:
                    doubleVal = ParseProjectDouble(task.Number20);
                    break;
                case CriteriaFieldType.OutlineCode1:
                    stringVal = task.OutlineCode1;
                    break;
                case CriteriaFieldType.OutlineCode2:
                    stringVal = task.OutlineCode2;
                    break;
                case CriteriaFieldType.OutlineCode3:
                    stringVal = task.OutlineCode3;
                    break;
                case CriteriaFieldType.OutlineCode4:
                    stringVal = task.OutlineCode4;
                    break;
                case CriteriaFieldType.OutlineCode5:
                    stringVal = task.OutlineCode5;
                    break;
                case CriteriaFieldType.OutlineCode6:
                    stringVal = task.OutlineCode6;
                    break;
                case CriteriaFieldType.OutlineCode7:
                    stringVal = task.OutlineCode7;
                    break;
                case CriteriaFieldType.OutlineCode8:
                    stringVal = task.OutlineCode8;
                    break;
                case CriteriaFieldType.OutlineCode9:
                    stringVal = task.OutlineCode9;
                    break;
                case CriteriaFieldType.OutlineCode10:
                    stringVal = task.OutlineCode10;
                    break;
                case CriteriaFieldType.OutlineNumber:
                    stringVal = task.OutlineNumber;
                    break;
                case CriteriaFieldType.Overallocated:
                    boolVal = ParseProjectBool(task.Overallocated);
                    break;
                case CriteriaFieldType.OvertimeCost:
                    doubleVal = ParseProjectDouble(task.OvertimeCost);
                    break;
                case CriteriaFieldType.OvertimeWork:
                    doubleVal = ParseProjectDouble(task.OvertimeWork);
                    break;
                case CriteriaFieldType.Predecessors:
                    stringVal = task.Predecessors;
                    break;
                case CriteriaFieldType.PreleveledFinish:
                    dateTimeVal = ParseProjectDate(task.PreleveledFinish);
                    break;
                case CriteriaFieldType.PreleveledStart:
                    dateTimeVal = ParseProjectDate(task.PreleveledStart);
                    break;
                case CriteriaFieldType.Priority:
                    // Priority is read as an integer through ParseProjectInt, so a null Priority
                    // also yields -1.
                    intVal = ParseProjectInt(task.Priority);
                    break;
                case CriteriaFieldType.Project:
                    stringVal = task.Project;
                    break;
                case CriteriaFieldType.Recurring:
                    boolVal = ParseProjectBool(task.Recurring);
                    break;
                case CriteriaFieldType.RegularWork:
                    doubleVal = ParseProjectDouble(task.RegularWork);
                    break;
                case CriteriaFieldType.RemainingCost:
                    doubleVal = ParseProjectDouble(task.RemainingCost);
                    break;
                case CriteriaFieldType.RemainingDuration:
                    doubleVal = ParseProjectDouble(task.RemainingDuration);
                    break;
                case CriteriaFieldType.RemainingOvertimeCost:
                    doubleVal = ParseProjectDouble(task.RemainingOvertimeCost);
                    break;
                case CriteriaFieldType.RemainingOvertimeWork:
                    doubleVal = ParseProjectDouble(task.RemainingOvertimeWork);
                    break;
                case CriteriaFieldType.RemainingWork:
                    doubleVal = ParseProjectDouble(task.RemainingWork);
                    break;
                case CriteriaFieldType.ResourceGroup:
                    stringVal = task.ResourceGroup;
                    break;
                case CriteriaFieldType.ResourceInitials:
                    stringVal = task.ResourceInitials;
                    break;
                case CriteriaFieldType.ResourceNames:
                    stringVal = task.ResourceNames;
                    break;
                case CriteriaFieldType.ResponsePending:
                    boolVal = ParseProjectBool(task.ResponsePending);
                    break;
                case CriteriaFieldType.Resume:
                    dateTimeVal = ParseProjectDate(task.Resume);
                    break;
                case CriteriaFieldType.Rollup:
                    boolVal = ParseProjectBool(task.Rollup);
                    break;
                case CriteriaFieldType.Start:
                    dateTimeVal = ParseProjectDate(task.Start);
                    break;
                case CriteriaFieldType.Start1:
                    dateTimeVal = ParseProjectDate(task.Start1);
                    break;
                case CriteriaFieldType.Start2:
                    dateTimeVal = ParseProjectDate(task.Start2);
                    break;
                case CriteriaFieldType.Start3:
                    dateTimeVal = ParseProjectDate(task.Start3);
                    break;
                case CriteriaFieldType.Start4:
                    dateTimeVal = ParseProjectDate(task.Start4);
                    break;
                case CriteriaFieldType.Start5:
                    dateTimeVal = ParseProjectDate(task.Start5);
                    break;
                case CriteriaFieldType.Start6:
                    dateTimeVal = ParseProjectDate(task.Start6);
                    break;
                case CriteriaFieldType.Start7:
                    dateTimeVal = ParseProjectDate(task.Start7);
                    break;
                case CriteriaFieldType.Start8:
                    dateTimeVal = ParseProjectDate(task.Start8);
                    break;
                case CriteriaFieldType.Start9:
                    dateTimeVal = ParseProjectDate(task.Start9);
                    break;
                case CriteriaFieldType.Start10:
                    dateTimeVal = ParseProjectDate(task.Start10);
                    break;
                case CriteriaFieldType.StartSlack:
                    doubleVal = ParseProjectDouble(task.StartSlack);
                    break;
                case CriteriaFieldType.StartVariance:
                    doubleVal = ParseProjectDouble(task.StartVariance);
                    break;
                case CriteriaFieldType.Stop:
                    dateTimeVal = ParseProjectDate(task.Stop);
                    break;
                case CriteriaFieldType.Subproject:
                    stringVal = task.Subproject;
                    break;
                case CriteriaFieldType.SubprojectReadOnly:
                    boolVal = ParseProjectBool(task.SubProjectReadOnly);
                    break;
                case CriteriaFieldType.Successors:
                    stringVal = task.Successors;
                    break;
                case CriteriaFieldType.Summary:
                    boolVal = ParseProjectBool(task.Summary);
                    break;
                case CriteriaFieldType.SV:
                    doubleVal = ParseProjectDouble(task.SV);
                    break;
                case CriteriaFieldType.TeamStatusPending:
                    boolVal = ParseProjectBool(task.TeamStatusPending);
                    break;
                case CriteriaFieldType.Text1:
                    stringVal = task.Text1;
                    break;
                case CriteriaFieldType.Text2:
                    stringVal = task.Text2;
                    break;
                case CriteriaFieldType.Text3:
                    stringVal = task.Text3;
                    break;
                case CriteriaFieldType.Text4:
                    stringVal = task.Text4;
                    break;
                case CriteriaFieldType.Text5:
                    stringVal = task.Text5;
                    break;
                case CriteriaFieldType.Text6:
                    stringVal = task.Text6;
                    break;
                case CriteriaFieldType.Text7:
                    stringVal = task.Text7;
                    break;
                case CriteriaFieldType.Text8:
                    stringVal = task.Text8;
                    break;
                case CriteriaFieldType.Text9:
                    stringVal = task.Text9;
                    break;
                case CriteriaFieldType.Text10:
                    stringVal = task.Text10;
                    break;
                case CriteriaFieldType.Text11:
                    stringVal = task.Text11;
                    break;
                case CriteriaFieldType.Text12:
                    stringVal = task.Text12;
                    break;
                case CriteriaFieldType.Text13:
                    stringVal = task.Text13;
                    break;
                case CriteriaFieldType.Text14:
                    stringVal = task.Text14;
                    break;
                case CriteriaFieldType.Text15:
                    stringVal = task.Text15;
                    break;
                case CriteriaFieldType.Text16:
                    stringVal = task.Text16;
                    break;
                case CriteriaFieldType.Text17:
                    stringVal = task.Text17;
                    break;
                case CriteriaFieldType.Text18:
                    stringVal = task.Text18;
                    break;
                case CriteriaFieldType.Text19:
                    stringVal = task.Text19;
                    break;
                case CriteriaFieldType.Text20:
                    stringVal = task.Text20;
                    break;
                case CriteriaFieldType.Text21:
                    stringVal = task.Text21;
                    break;
                case CriteriaFieldType.Text22:
                    stringVal = task.Text22;
                    break;
                case CriteriaFieldType.Text23:
                    stringVal = task.Text23;
                    break;
                case CriteriaFieldType.Text24:
                    stringVal = task.Text24;
                    break;
                case CriteriaFieldType.Text25:
                    stringVal = task.Text25;
                    break;
                case CriteriaFieldType.Text26:
                    stringVal = task.Text26;
                    break;
                case CriteriaFieldType.Text27:
                    stringVal = task.Text27;
                    break;
                case CriteriaFieldType.Text28:
                    stringVal = task.Text28;
                    break;
                case CriteriaFieldType.Text29:
                    stringVal = task.Text29;
                    break;
                case CriteriaFieldType.Text30:
                    stringVal = task.Text30;
                    break;
                case CriteriaFieldType.TotalSlack:
                    doubleVal = ParseProjectDouble(task.TotalSlack);
                    break;
                case CriteriaFieldType.UniqueID:
                    stringVal = task.UniqueID.ToString();
                    break;
                case CriteriaFieldType.UniqueIDPredecessors:
                    stringVal = task.UniqueIDPredecessors;
                    break;
                case CriteriaFieldType.UniqueIDSuccessors:
                    stringVal = task.UniqueIDSuccessors;
                    break;
                case CriteriaFieldType.UpdateNeeded:
                    boolVal = ParseProjectBool(task.UpdateNeeded);
                    break;
                case CriteriaFieldType.VAC:
                    if (task.VAC != null)
                    {
                        stringVal = task.VAC.ToString();
                    }
                    break;
                case CriteriaFieldType.WBS:
                    stringVal = task.WBS;
                    break;
                case CriteriaFieldType.WBSPredecessors:
                    stringVal = task.WBSPredecessors;
                    break;
                case CriteriaFieldType.WBSSuccessors:
                    stringVal = task.WBSSuccessors;
                    break;
                case CriteriaFieldType.Work:
                    doubleVal = ParseProjectDouble(task.Work);
                    break;
                case CriteriaFieldType.WorkVariance:
                    doubleVal = ParseProjectDouble(task.WorkVariance);
                    break;
                // Field types without a case land here, so the method returns false and every
                // output keeps its starting value.
                default:
                    valid = false;
                    break;
            }

            return valid;
        }

        /// <summary>
        /// True only for a null reference; an empty string counts as not null.
        /// </summary>
        public static bool TestNull(object obj)
        {
            bool retValue = false;
            if (obj == null)
            {
                retValue = true;
            }

            return retValue;
        }

        /// <summary>
        /// Makes sure a task filter named "All Tasks" exists in the active project and applies it,
        /// with no retry on busy errors. A null app is replaced by a newly launched one only inside
        /// this method, because the parameter is passed by value; the caller's variable stays null.
        /// </summary>
        public static void ApplyAllTasksFilter(_MSProject app)
        {
            if (app == null)
            {
                app = new pculib.PCUtil().LaunchProject();
            }

            // FilterExists reads app.ActiveProject.TaskFilterList, so this step needs an active
            // project.
            if (!FilterExists(app, "All Tasks"))
            {
                // Creates the filter as a task filter with create and overwrite on. Following the
                // parameter order of TryFilterEdit, it is hidden from the menu and shows summary
                // tasks.
                app.FilterEdit("All Tasks", true, true, true, false,
                    "", "", "Name", "", "does not equal", "", false, true);
            }

            // The apply runs even when the filter already existed, so an existing "All Tasks"
            // filter is applied as it stands, without being redefined.
            app.FilterApply("All Tasks", false, "", "");
        }

        /// <summary>
        /// Lists the filters of whichever project is already active, since the empty name skips the
        /// file open.
        /// </summary>
        public List<string> GetFilterList()
        {
            return GetFilterList("");
        }

        /// <summary>
        /// Lists the task filter names of the active project, after first opening fileName when one
        /// is given. The list is empty when no application or no active project is available, or
        /// when fileName cannot be opened.
        /// </summary>
        public List<string> GetFilterList(string fileName)
        {
            // Stays empty when no application object can be obtained or when no active project
            // exposes a filter list.
            List<string> filters = new List<string>();

            if (app == null)
            {
                // app is replaced only when null, so a failed launch here is tried again on the
                // next call.
                app = pcUtil.LaunchProject();
            }

            if (app != null)
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    // A file that fails to open gives the empty list, not the filters of whichever
                    // project was already active.
                    if (!string.IsNullOrEmpty(TryOpenFile(app, fileName, false)))
                    {
                        return filters;
                    }
                }

                // The list is taken from the active project, which is the opened file when a file
                // name was given.
                if (app.ActiveProject != null && app.ActiveProject.TaskFilterList != null)
                {
                    // The foreach casts each TaskFilterList entry to string and keeps them in
                    // enumeration order.
                    foreach (string filter in app.ActiveProject.TaskFilterList)
                    {
                        filters.Add(filter);
                    }
                }
            }

            return filters;
        }

        /// <summary>
        /// Returns the ToString text of each CriteriaFieldType that ProjectCriteriaManager lists as
        /// a user field of Boolean input type. A new manager is created on each call.
        /// </summary>
        public static List<string> GetUserDefinableFlagFields()
        {
            ProjectCriteriaManager manager = new ProjectCriteriaManager();
            return manager.GetUserFieldsOfType(CriteriaInputType.Boolean).ConvertAll(p => p.FieldType.ToString()).ToList();
        }

        /// <summary>
        /// Same as the flag list, but for fields of String input type.
        /// </summary>
        public static List<string> GetUserDefinableStringFields()
        {
            ProjectCriteriaManager manager = new ProjectCriteriaManager();
            return manager.GetUserFieldsOfType(CriteriaInputType.String).ConvertAll(p => p.FieldType.ToString()).ToList();
        }

        /// <summary>
        /// Joins two lists, Double fields first and CostNumber fields after. An enum value listed
        /// under both input types would appear twice.
        /// </summary>
        public static List<string> GetUserDefinableNumberFields()
        {
            ProjectCriteriaManager manager = new ProjectCriteriaManager();
            List<string> numberFields = new List<string>();
            numberFields.AddRange(manager.GetUserFieldsOfType(CriteriaInputType.Double).ConvertAll(p => p.FieldType.ToString()).ToList());
            numberFields.AddRange(manager.GetUserFieldsOfType(CriteriaInputType.CostNumber).ConvertAll(p => p.FieldType.ToString()).ToList());
            return numberFields;
        }

        /// <summary>
        /// Unlike the three methods above, this returns the CriteriaFieldType values themselves
        /// rather than their names, selected by the fieldType text passed to the manager.
        /// </summary>
        public static List<CriteriaFieldType> GetUserDefinableFieldsOfFieldType(string fieldType)
        {
            ProjectCriteriaManager manager = new ProjectCriteriaManager();
            List<string> fields = new List<string>();
            return manager.GetUserFieldsOfFieldType(fieldType).ConvertAll(p => p.FieldType).ToList();
        }

        /// <summary>
        /// Exact, case-sensitive match against the active project's task filter names, stopping at
        /// the first hit; "all tasks" would not match "All Tasks". It needs a non-null
        /// ActiveProject, because the list is read from it directly.
        /// </summary>
        public static bool FilterExists(_MSProject app, string filterName)
        {
            bool retValue = false;

            foreach (string filter in app.ActiveProject.TaskFilterList)
            {
                if (filter == filterName)
                {
                    retValue = true;
                    break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Builds a single-file project set that stands for the currently active plan, using the
        /// plan's Name as the file name. Returns null when the application has no active project.
        /// </summary>
        public static ProjectSetItem CreateProjectSetItemFromActiveProject()
        {
            // Both stay null when launching throws or no active project is found, which gives the
            // null result.
            _MSProject app = null;
            ProjectSetItem projectSetItem = null;
            // Any exception from launching is swallowed, so callers get null instead of an
            // exception.
            try
            {
                // The running Project that the rest of the program works with (started when none runs).
                app = new pculib.PCUtil().LaunchProject();
            }
            catch (Exception)
            {
            }

            if (app != null)
            {
                // Goes through the retrying TryGetActiveProject, so a busy application is waited
                // on for up to defaultRetries attempts.
                Project activeProject = TryGetActiveProject(app);
                if (activeProject != null)
                {
                    // The set and its single file entry both take activeProject.Name, not a path
                    // property, as their name.
                    projectSetItem = new ProjectSetItem()
                    {
                        CurrentProjectPlaceholder = true,
                        Name = activeProject.Name,
                        ProjectSetType = ProjectSetType.MicrosoftProject,
                        Singleton = true
                    };

                    // Exactly one file entry is added, with both the prefilter and the quick
                    // filter switched off.
                    projectSetItem.ProjectFiles.Add(new ProjectFileSet()
                    {
                        FileName = activeProject.Name,
                        UsingPrefilter = false,
                        UseQuickFilter = false,
                    });
                }
            }

            return projectSetItem;
        }

        /// <summary>
        /// Collects the UniqueID of each task in the current selection of the running Project.
        /// </summary>
        public static List<int> GetCurrentlyFilteredIDs()
        {
            _MSProject app = null;
            List<int> filteredIds = new List<int>();
            // As in CreateProjectSetItemFromActiveProject, a failed launch is swallowed and leaves
            // the list empty.
            try
            {
                app = new pculib.PCUtil().LaunchProject();
            }
            catch (Exception)
            {
            }

            if (app != null)
            {
                // ActiveSelection is read without the retry wrapper, so a busy or other COM error
                // here propagates to the caller; only the launch is guarded.
                foreach (Task task in app.ActiveSelection.Tasks)
                {
                    // The task's UniqueID is collected, not its row ID.
                    filteredIds.Add(task.UniqueID);
                }
            }

            return filteredIds;
        }

        /// <summary>
        /// True only when launching succeeds and TryGetActiveProject returns a non-null project
        /// within its retries; any launch exception gives false.
        /// </summary>
        public static bool IsProjectOpenWithActiveProject()
        {
            _MSProject app = null;
            bool isOpen = false;
            try
            {
                app = new pculib.PCUtil().LaunchProject();
            }
            catch (Exception)
            {
            }

            if (app != null)
            {
                Project activeProject = TryGetActiveProject(app);
                if (activeProject != null)
                {
                    isOpen = true;
                }
            }

            return isOpen;
        }

        /// <summary>
        /// Uses defaultRetries and defaultDurationBetweenRetries: 10 attempts, 1000 ms apart,
        /// unless those static fields were changed.
        /// </summary>
        public static string TryOpenFile(_MSProject app, string fileName, bool readOnly)
        {
            return TryOpenFile(app, fileName, readOnly, defaultRetries, defaultDurationBetweenRetries);
        }

        /// <summary>
        /// Opens a file, retrying while Project fails with one of the two busy COM error codes. It
        /// returns an empty string on success, the message and stack trace on any other COM error,
        /// or a timeout message when every attempt was busy. Exceptions other than COMException are
        /// not caught and propagate.
        /// </summary>
        public static string TryOpenFile(_MSProject app, string fileName, bool readOnly, int retries, int durationBetweenRetries)
        {
            string errorString = "";
            object missing = System.Type.Missing;
            // Apart from the count, retry is the loop's only exit signal. It is cleared before
            // each attempt and set again only by a busy error, so success or any other error ends
            // the loop at the check on the next pass.
            bool retry = true;

            // Trace with retries = 3: three busy failures sleep three times and set the timeout
            // text at i = 2, while busy then success exits at i = 2 with an empty string. With
            // retries of zero or less the body never runs and the empty string comes back without
            // any open attempt.
            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    // The pool argument is PjPoolOpen.pjPromptPool. The optional parameters not
                    // used here are Type.Missing, which COM interop treats as not supplied.
                    app.FileOpen(fileName, readOnly, false, true, false,
                        missing, missing, missing, missing, missing, missing, PjPoolOpen.pjPromptPool,
                        missing, missing, missing, missing);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // Only these two codes count as busy. The unchecked cast lets 0x80010001,
                    // which is above int.MaxValue as an unsigned literal, be compared with the
                    // signed ErrorCode.
                    if (ex.ErrorCode == -2147417846 || ex.ErrorCode == unchecked((int)0x80010001))
                    {
                        // Application is busy 
                        System.Threading.Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        // The error is recorded and retry stays false, so no further attempt is
                        // made and this text is what the method returns.
                        errorString = ex.Message + System.Environment.NewLine + ex.StackTrace;
                    }
                }

                // On the last attempt a busy failure sets the timeout text. Its sleep has already
                // run, so a full timeout waits retries x durationBetweenRetries, for example 10 x
                // 1000 ms = 10 s.
                if (retry && i == retries - 1)
                {
                    errorString = "Timed out waiting to open the file: " + fileName;
                }
            }

                return errorString;
        }

        public static Project TryGetActiveProject(_MSProject app)
        {
            // Forwards to the retrying overload with the shared default count and wait.
            return TryGetActiveProject(app, defaultRetries, defaultDurationBetweenRetries);
        }

        /// <summary>
        /// Reads app.ActiveProject under the same busy-retry rule and returns null when every
        /// attempt was busy or another COM error occurred. A successful read can itself be null
        /// when no project is active, so the shown callers test the result for null.
        /// </summary>
        public static Project TryGetActiveProject(_MSProject app, int retries, int durationBetweenRetries)
        {
            bool retry = true;
            Project activeProject = null;

            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    // Cleared before the read so that a successful read ends the loop at the next
                    // check.
                    retry = false;
                    activeProject = app.ActiveProject;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (ex.ErrorCode == -2147417846 || ex.ErrorCode == unchecked((int)0x80010001))
                    {
                        // Application is busy 
                        System.Threading.Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        string errorString = ex.Message + System.Environment.NewLine + ex.StackTrace;
                    }
                }

            }

            return activeProject;
        }

        public static string TryApplyAllTasksFilter(_MSProject app)
        {
            // Forwards to the retrying overload with the shared default count and wait.
            return TryApplyAllTasksFilter(app, defaultRetries, defaultDurationBetweenRetries);
        }

        /// <summary>
        /// Retrying form of ApplyAllTasksFilter, with the existence check, the optional creation
        /// and the apply all inside one attempt. If creation succeeds and the apply reports busy,
        /// the next attempt finds the filter and only applies it. Unlike ApplyAllTasksFilter, a
        /// null app is not replaced here.
        /// </summary>
        public static string TryApplyAllTasksFilter(_MSProject app, int retries, int durationBetweenRetries)
        {
            string errorString = "";
            object missing = System.Type.Missing;
            bool retry = true;

            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    // FilterExists reads ActiveProject inside the try, so a busy error raised
                    // there is retried as well.
                    if (!FilterExists(app, "All Tasks"))
                    {
                        app.FilterEdit("All Tasks", true, true, true, false,
                            "", "", "Name", "", "does not equal", "", false, true);
                    }

                    app.FilterApply("All Tasks", false, "", "");
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (ex.ErrorCode == -2147417846 || ex.ErrorCode == unchecked((int)0x80010001))
                    {
                        // Application is busy 
                        System.Threading.Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        errorString = ex.Message + System.Environment.NewLine + ex.StackTrace;
                    }
                }

                // As in TryOpenFile, busy failures on every attempt replace any earlier text with
                // the timeout message.
                if (retry && i == retries - 1)
                {
                    errorString = "Timed out applying all tasks filter";
                }
            }

            return errorString;
        }

        public static string TryFilterEdit(_MSProject app, string name, bool taskFilter, bool create, bool overwriteExisting, bool parenthesis,
            string newName, string fieldName, string newFieldName, string operatorName, string value, string operation, bool showInMenu, bool showSummaryTasks)
        {
            // Forwards every argument unchanged, adding the shared default count and wait.
            return TryFilterEdit(app, name, taskFilter, create, overwriteExisting, parenthesis,
            newName, fieldName, newFieldName, operatorName, value, operation, showInMenu, showSummaryTasks,
            defaultRetries, defaultDurationBetweenRetries);
        }

        /// <summary>
        /// Passes each FilterEdit argument through unchanged inside the busy-retry loop. It returns
        /// an empty string on success, the COM message and stack trace on another COM error, or the
        /// timeout text after retries busy attempts.
        /// </summary>
        public static string TryFilterEdit(_MSProject app, string name, bool taskFilter, bool create, bool overwriteExisting, bool parenthesis,
            string newName, string fieldName, string newFieldName, string operatorName, string value, string operation, bool showInMenu, bool showSummaryTasks,
            int retries, int durationBetweenRetries)
        {
            string errorString = "";
            object missing = System.Type.Missing;
            bool retry = true;

            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    app.FilterEdit(name, taskFilter, create, overwriteExisting, parenthesis,
                    newName, fieldName, newFieldName, operatorName, value, operation, showInMenu, showSummaryTasks);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (ex.ErrorCode == -2147417846 || ex.ErrorCode == unchecked((int)0x80010001))
                    {
                        // Application is busy 
                        System.Threading.Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        errorString = ex.Message + System.Environment.NewLine + ex.StackTrace;
                    }
                }

                if (retry && i == retries - 1)
                {
                    errorString = "Timed out applying all tasks filter";
                }
            }

            return errorString;
        }


        public static string TryFilterApply(_MSProject app, string name, bool highlight, string value1, string value2)
        {
            // Forwards to the retrying overload with the shared default count and wait.
            return TryFilterApply(app, name, highlight, value1, value2, defaultRetries, defaultDurationBetweenRetries);
        }

        /// <summary>
        /// Applies the named filter under the busy-retry loop; highlight, value1 and value2 go
        /// straight to FilterApply, with the same error-string results as the other Try methods.
        /// </summary>
        public static string TryFilterApply(_MSProject app, string name, bool highlight, string value1, string value2, int retries, int durationBetweenRetries)
        {
            string errorString = "";
            object missing = System.Type.Missing;
            bool retry = true;

            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    app.FilterApply(name, highlight, value1, value2);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (ex.ErrorCode == -2147417846 || ex.ErrorCode == unchecked((int)0x80010001))
                    {
                        // Application is busy 
                        System.Threading.Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        errorString = ex.Message + System.Environment.NewLine + ex.StackTrace;
                    }
                }

                if (retry && i == retries - 1)
                {
                    errorString = "Timed out attempting to show all sub tasks";
                }
            }

            return errorString;
        }

        public static string TryShowAllTasks(_MSProject app)
        {
            // Forwards to the retrying overload with the shared default count and wait.
            return TryShowAllTasks(app, defaultRetries, defaultDurationBetweenRetries);
        }

        /// <summary>
        /// Calls OutlineShowAllTasks under the busy-retry loop, with one more COM error code
        /// handled separately below.
        /// </summary>
        public static string TryShowAllTasks(_MSProject app, int retries, int durationBetweenRetries)
        {
            string errorString = "";
            object missing = System.Type.Missing;
            bool retry = true;

            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    app.OutlineShowAllTasks();
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode == -2147417846 || ex.ErrorCode == unchecked((int)0x80010001))
                    {
                        // Application is busy 
                        System.Threading.Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else if (ex.ErrorCode == 1100)
                    {
                        // COM error code 1100 ends the loop at once with retry false and no
                        // message recorded, so the method returns the empty string, just as on
                        // success.
                        break;
                    }
                    else
                    {
                        errorString = ex.Message + System.Environment.NewLine + ex.StackTrace;
                    }
                }

                if (retry && i == retries - 1)
                {
                    errorString = "Timed out attempting to show all sub tasks";
                }
            }

            return errorString;
        }

        /// <summary>
        /// Gets an application object from a new PCUtil and calls About with no retry and no catch,
        /// so any failure reaches the caller as an exception.
        /// </summary>
        public static void TestProjectConnection()
        {
            pculib.PCUtil pcUtil = new pculib.PCUtil();
            _MSProject app = pcUtil.LaunchProject();
            app.About();
        }
    }
}
