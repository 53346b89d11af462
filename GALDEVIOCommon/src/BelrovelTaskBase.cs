/*
 * Stores one schedule task's values as plain settable properties behind IBelrovelTask, so criteria
 * code reads one shape whatever the task's source. A driver subclass implements CanConvert and
 * Convert to fill these properties from its provider's object. The criteria helpers then read
 * them: CriteriaUtils tests Summary, Milestone, Duration and PercentComplete, and Duration20Days
 * records UniqueID for each match. Dates a driver leaves unset keep DateTime.MinValue, which
 * CriteriaUtils reads as no date. Copy gives a second instance whose child list can change on its
 * own, while referenced objects such as Resources stay shared.
 */
using System;
using System.Collections.Generic;

namespace GALDEVIOCommon
{
    /// <summary>
    /// Holds every value of IBelrovelTask, so that a task driver only has to convert its
    /// provider's task into these properties.
    /// </summary>
    [Serializable()]
    public abstract class BelrovelTaskBase : IBelrovelTask
    {
        /// <summary>
        /// Property names and types matter beyond this class. CriteriaUtils.GetFieldValue looks a
        /// property up on IBelrovelTask by the name of a CriteriaFieldType value and sends it, by
        /// runtime type, into a double, string, bool, int or DateTime reference. Renaming a
        /// property or changing its type therefore changes what the criteria read.
        /// </summary>
        public double ACWP { get; set; }
        public double ActualDuration { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue when a driver leaves it unset. IsActualFinishBeforeStart
        /// only compares ActualFinish with ActualStart when neither holds that value, so a task
        /// with only one actual date never counts.
        /// </summary>
        public DateTime ActualFinish { get; set; }
        public double ActualOvertimeCost { get; set; }
        public double ActualOvertimeWork { get; set; }
        public DateTime ActualStart { get; set; }
        public double ActualWork { get; set; }
        public double BaselineCost { get; set; }
        public double BaselineDuration { get; set; }
        public bool BaselineDurationEstimated { get; set; }
        public DateTime BaselineFinish { get; set; }
        public DateTime BaselineStart { get; set; }
        public double BaselineWork { get; set; }
        public double BCWP { get; set; }
        public double BCWS { get; set; }
        public bool Confirmed { get; set; }
        public DateTime ConstraintDate { get; set; }
        /// <summary>
        /// This is an enum, so GetFieldValue matches none of its five kinds for this property and
        /// leaves every reference as the caller passed it.
        /// </summary>
        public ConstraintType ConstraintType { get; set; }
        public string Contact { get; set; }
        public double Cost { get; set; }
        public double Cost1 { get; set; }
        public double Cost2 { get; set; }
        public double Cost3 { get; set; }
        public double Cost4 { get; set; }
        public double Cost5 { get; set; }
        public double Cost6 { get; set; }
        public double Cost7 { get; set; }
        public double Cost8 { get; set; }
        public double Cost9 { get; set; }
        public double Cost10 { get; set; }
        public double CostVariance { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// IsIncompleteCriticalTask combines this with IsIncompleteTask. A critical summary task,
        /// or a critical task at 100 percent, is therefore not reported.
        /// </summary>
        public bool Critical { get; set; }
        public string CV { get; set; }
        /// <summary>
        /// Unset custom dates keep DateTime.MinValue, the value CriteriaUtils treats as no date.
        /// </summary>
        public DateTime Date1 { get; set; }
        public DateTime Date2 { get; set; }
        public DateTime Date3 { get; set; }
        public DateTime Date4 { get; set; }
        public DateTime Date5 { get; set; }
        public DateTime Date6 { get; set; }
        public DateTime Date7 { get; set; }
        public DateTime Date8 { get; set; }
        public DateTime Date9 { get; set; }
        public DateTime Date10 { get; set; }
        public string Deadline { get; set; }
        /// <summary>
        /// Read as minutes: DurationEvaluation divides by dayDuration times 60 to get days. With an
        /// 8 hour day, 10560 minutes is 22 days, which Duration20Days counts as over 20.
        /// IsEffortTask needs at least 480 minutes for the same day length.
        /// </summary>
        public double Duration { get; set; }
        public double Duration1 { get; set; }
        public double Duration2 { get; set; }
        public double Duration3 { get; set; }
        public double Duration4 { get; set; }
        public double Duration5 { get; set; }
        public double Duration6 { get; set; }
        public double Duration7 { get; set; }
        public double Duration8 { get; set; }
        public double Duration9 { get; set; }
        public double Duration10 { get; set; }
        public bool DurationEstimated1 { get; set; }
        public bool DurationEstimated2 { get; set; }
        public bool DurationEstimated3 { get; set; }
        public bool DurationEstimated4 { get; set; }
        public bool DurationEstimated5 { get; set; }
        public bool DurationEstimated6 { get; set; }
        public bool DurationEstimated7 { get; set; }
        public bool DurationEstimated8 { get; set; }
        public bool DurationEstimated9 { get; set; }
        public bool DurationEstimated10 { get; set; }
        public double DurationVariance { get; set; }
        public DateTime EarlyFinish { get; set; }
        public DateTime EarlyStart { get; set; }
        public bool EffortDriven { get; set; }
        public bool Estimated { get; set; }
        public bool ExternalTask { get; set; }
        public DateTime Finish { get; set; }
        public DateTime Finish1 { get; set; }
        public DateTime Finish2 { get; set; }
        public DateTime Finish3 { get; set; }
        public DateTime Finish4 { get; set; }
        public DateTime Finish5 { get; set; }
        public DateTime Finish6 { get; set; }
        public DateTime Finish7 { get; set; }
        public DateTime Finish8 { get; set; }
        public DateTime Finish9 { get; set; }
        public DateTime Finish10 { get; set; }
        public double FinishSlack { get; set; }
        public double FinishVariance { get; set; }
        public double FixedCost { get; set; }
        /// <summary>
        /// Whole-number properties such as this one, OutlineLevel and Priority go into
        /// GetFieldValue's int reference, not its double one.
        /// </summary>
        public int FixedCostAccrual { get; set; }
        public bool Flag1 { get; set; }
        public bool Flag2 { get; set; }
        public bool Flag3 { get; set; }
        public bool Flag4 { get; set; }
        public bool Flag5 { get; set; }
        public bool Flag6 { get; set; }
        public bool Flag7 { get; set; }
        public bool Flag8 { get; set; }
        public bool Flag9 { get; set; }
        public bool Flag10 { get; set; }
        public bool Flag11 { get; set; }
        public bool Flag12 { get; set; }
        public bool Flag13 { get; set; }
        public bool Flag14 { get; set; }
        public bool Flag15 { get; set; }
        public bool Flag16 { get; set; }
        public bool Flag17 { get; set; }
        public bool Flag18 { get; set; }
        public bool Flag19 { get; set; }
        public bool Flag20 { get; set; }
        public double FreeSlack { get; set; }
        public bool GroupBySummary { get; set; }
        public string Hyperlink { get; set; }
        public string HyperlinkAddress { get; set; }
        public string HyperlinkHREF { get; set; }
        public string HyperlinkSubAddress { get; set; }
        public string ID { get; set; }
        public bool IgnoreResourceCalendar { get; set; }
        public DateTime LateFinish { get; set; }
        public DateTime LateStart { get; set; }
        public bool LevelIndividualAssignments { get; set; }
        public bool LevelingCanSplit { get; set; }
        public double LevelingDelay { get; set; }
        public bool LinkedFields { get; set; }
        public bool Marked { get; set; }
        /// <summary>
        /// IsMilestoneTask reads only this flag. A zero-length task with Milestone false is still
        /// judged by its Duration, and it stays out of the effort count only through the length
        /// test.
        /// </summary>
        public bool Milestone { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public double Number1 { get; set; }
        public double Number2 { get; set; }
        public double Number3 { get; set; }
        public double Number4 { get; set; }
        public double Number5 { get; set; }
        public double Number6 { get; set; }
        public double Number7 { get; set; }
        public double Number8 { get; set; }
        public double Number9 { get; set; }
        public double Number10 { get; set; }
        public double Number11 { get; set; }
        public double Number12 { get; set; }
        public double Number13 { get; set; }
        public double Number14 { get; set; }
        public double Number15 { get; set; }
        public double Number16 { get; set; }
        public double Number17 { get; set; }
        public double Number18 { get; set; }
        public double Number19 { get; set; }
        public double Number20 { get; set; }
        /// <summary>
        /// Starts as an empty list on every new instance. Copy builds its new list from this one,
        /// so it needs this not to be null.
        /// </summary>
        public List<IBelrovelTask> OutlineChildren { get; set; } = new List<IBelrovelTask>();
        public int OutlineLevel { get; set; }
        public string OutlineCode1 { get; set; }
        public string OutlineCode2 { get; set; }
        public string OutlineCode3 { get; set; }
        public string OutlineCode4 { get; set; }
        public string OutlineCode5 { get; set; }
        public string OutlineCode6 { get; set; }
        public string OutlineCode7 { get; set; }
        public string OutlineCode8 { get; set; }
        public string OutlineCode9 { get; set; }
        public string OutlineCode10 { get; set; }
        public string OutlineNumber { get; set; }
        public bool Overallocated { get; set; }
        public double OvertimeCost { get; set; }
        public double OvertimeWork { get; set; }
        /// <summary>
        /// Compared on a 0 to 100 scale. PctLT100 treats anything below 100 as incomplete, and
        /// PctEqZero needs exactly 0, so 99.5 counts as incomplete and started.
        /// </summary>
        public double PercentComplete { get; set; }
        public double PercentWorkComplete { get; set; }
        /// <summary>
        /// For a non-summary task, IsMissingPredecessors treats null, empty or whitespace-only text
        /// as no predecessors; the text is not parsed there.
        /// </summary>
        public string Predecessors { get; set; }
        public DateTime PreleveledFinish { get; set; }
        public DateTime PreleveledStart { get; set; }
        public int Priority { get; set; }
        public string Project { get; set; }
        public bool Recurring { get; set; }
        public double RegularWork { get; set; }
        public double RemainingCost { get; set; }
        public double RemainingDuration { get; set; }
        public double RemainingOvertimeCost { get; set; }
        public double RemainingOvertimeWork { get; set; }
        public double RemainingWork { get; set; }
        public string ResourceGroup { get; set; }
        public string ResourceInitials { get; set; }
        public string ResourceNames { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until a driver assigns a list. Copy keeps the same
        /// list reference in both tasks.
        /// </summary>
        public List<IResource> Resources { get; set; }
        public bool ResponsePending { get; set; }
        public DateTime Resume { get; set; }
        public bool Rollup { get; set; }
        public DateTime Start { get; set; }
        public DateTime Start1 { get; set; }
        public DateTime Start2 { get; set; }
        public DateTime Start3 { get; set; }
        public DateTime Start4 { get; set; }
        public DateTime Start5 { get; set; }
        public DateTime Start6 { get; set; }
        public DateTime Start7 { get; set; }
        public DateTime Start8 { get; set; }
        public DateTime Start9 { get; set; }
        public DateTime Start10 { get; set; }
        public double StartSlack { get; set; }
        public double StartVariance { get; set; }
        public DateTime StatusDate { get; set; }
        public DateTime Stop { get; set; }
        public string Subproject { get; set; }
        public bool SubprojectReadOnly { get; set; }
        /// <summary>
        /// IsMissingSuccessors checks this the same way as Predecessors, so any non-blank text
        /// counts as having successors.
        /// </summary>
        public string Successors { get; set; }
        /// <summary>
        /// Summary tasks are left out of the effort, incomplete and missing-link checks in
        /// CriteriaUtils. Duration20Days also excludes them from its matches.
        /// </summary>
        public bool Summary { get; set; }
        public double SV { get; set; }
        public bool TeamStatusPending { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public string Text3 { get; set; }
        public string Text4 { get; set; }
        public string Text5 { get; set; }
        public string Text6 { get; set; }
        public string Text7 { get; set; }
        public string Text8 { get; set; }
        public string Text9 { get; set; }
        public string Text10 { get; set; }
        public string Text11 { get; set; }
        public string Text12 { get; set; }
        public string Text13 { get; set; }
        public string Text14 { get; set; }
        public string Text15 { get; set; }
        public string Text16 { get; set; }
        public string Text17 { get; set; }
        public string Text18 { get; set; }
        public string Text19 { get; set; }
        public string Text20 { get; set; }
        public string Text21 { get; set; }
        public string Text22 { get; set; }
        public string Text23 { get; set; }
        public string Text24 { get; set; }
        public string Text25 { get; set; }
        public string Text26 { get; set; }
        public string Text27 { get; set; }
        public string Text28 { get; set; }
        public string Text29 { get; set; }
        public string Text30 { get; set; }
        public double TotalSlack { get; set; }
        /// <summary>
        /// Duration20Days adds this value to its marked-task list for each task it matches, so it
        /// is what callers get back to identify flagged tasks.
        /// </summary>
        public string UniqueID { get; set; }
        public string UniqueQualifier { get; set; }
        public string UniqueIDPredecessors { get; set; }
        public string UniqueIDSuccessors { get; set; }
        public bool UpdateNeeded { get; set; }
        public string VAC { get; set; }
        public string WBS { get; set; }
        public string WBSPredecessors { get; set; }
        public string WBSSuccessors { get; set; }
        public double Work { get; set; }
        public double WorkVariance { get; set; }
        public string TaskProvider { get; set; }
        public bool HadError { get; set; }
        public bool HadWarning { get; set; }
        public string LastMessage { get; set; }

        /// <summary>
        /// Empty in this base; a subclass that needs preparation overrides it.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Both conversion members are abstract. Each driver subclass decides which provider
        /// objects it accepts and how their values land in the properties above.
        /// </summary>
        public abstract bool CanConvert(Object o);

        public abstract bool Convert(Object o, string uniqueQualifier);

        /// <summary>
        /// A copy with its own OutlineChildren list; the children themselves are shared.
        /// </summary>
        public virtual IBelrovelTask Copy()
        {
            // MemberwiseClone keeps the runtime subclass type and copies every property value, so
            // the cast holds. Strings and DateTimes need no further copying, but the list
            // properties are copied only as references.
            BelrovelTaskBase copy = (BelrovelTaskBase)MemberwiseClone();
            // Replacing the list lets the copy add or remove children without touching the
            // original. If both start with 3 children and one is added to the copy, the copy has 4
            // while the original keeps 3.
            copy.OutlineChildren = new List<IBelrovelTask>(OutlineChildren);
            return copy;
        }
    }
}
