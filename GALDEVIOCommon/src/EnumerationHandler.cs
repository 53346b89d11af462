/*
 * Declares shared value types for the common library. ErrorTask is a small struct that names a
 * task by identifier, project and task name. The enums cover cost accrual, scheduling constraints,
 * criteria fields, inputs and operators, duration units and grading schemes. The enums carry no
 * behaviour. Where members have explicit numbers, the integer form of each member depends on that
 * number, so renumbering changes meaning but reordering lines does not. For enums without explicit
 * numbers, declaration order fixes the values, starting at 0.
 */
using System;

namespace GALDEVIOCommon
{
    /// <summary>
    /// Bundles three strings that identify a task and its project. TaskID and Project can only be
    /// set through the constructor, while TaskName can be changed later. A default-constructed
    /// ErrorTask holds null in all three fields.
    /// </summary>
    public struct ErrorTask
    {
        private string taskID;
        private string project;
        private string taskName;

        /// <summary>
        /// Stores the arguments as given; null or empty strings are accepted without checks.
        /// </summary>
        public ErrorTask(string taskID, string project, string taskName)
        {
            this.taskID = taskID;
            this.project = project;
            this.taskName = taskName;
        }

        /// <summary>
        /// Read-only after construction, like Project; there is no setter.
        /// </summary>
        public string TaskID
        {
            get { return taskID; }
        }

        public string Project
        {
            get { return project; }
        }

        /// <summary>
        /// Because ErrorTask is a struct, setting TaskName on a local copy, such as one read out of
        /// a list, changes only that copy and not the stored value.
        /// </summary>
        public string TaskName
        {
            get { return taskName; }
            set { taskName = value; }
        }
    }
  

    /// <summary>
    /// Unknown is 0, so an unset AccrueAt field reads as Unknown; Start, Prorated and End follow as
    /// 1, 2 and 3.
    /// </summary>
    public enum AccrueAt
    {
        Unknown, Start, Prorated, End
    };


    /// <summary>
    /// Unknown takes 0 implicitly and the eight named constraints are numbered 1 to 8, so a zeroed
    /// field reads as Unknown rather than as a real constraint.
    /// </summary>
    public enum ConstraintType
    {
        Unknown,
        ALAP = 1,
        ASAP = 2,
        FNET = 3,
        FNLT = 4,
        MFO = 5,
        MSO = 6,
        SNET = 7,
        SNLT = 8
    };

    /// <summary>
    /// Two choices with implicit values 0 and 1; ProjectFile is the value of an unset field.
    /// </summary>
    public enum CriteriaFieldDesignation
    {
        ProjectFile,
        UserDefined
    };

    /// <summary>
    /// Members are numbered 0 to 238 without gaps, so a value can index a 239-slot array. That
    /// stays true only if a new field takes the next number and NumberOfFields is raised by one.
    /// </summary>
    public enum CriteriaFieldType
    {
        ACWP = 0,
        BCWP = 1,
        BCWS = 2,
        Cost1 = 3,
        Cost2 = 4,
        Cost3 = 5,
        Cost4 = 6,
        Cost5 = 7,
        Cost6 = 8,
        Cost7 = 9,
        Cost8 = 10,
        Cost9 = 11,
        Cost10 = 12,
        ActualCost = 13,
        ActualDuration = 14,
        ActualFinish = 15,
        ActualOvertimeCost = 16,
        ActualOvertimeWork = 17,
        ActualStart = 18,
        ActualWork = 19,
        BaselineCost = 20,
        BaselineDuration = 21,
        BaselineDurationEstimated = 22,
        BaselineFinish = 23,
        BaselineStart = 24,
        BaselineWork = 25,
        Confirmed = 26,
        ConstraintDate = 27,
        ConstraintType = 28,
        Contact = 29,
        Cost = 30,
        CostVariance = 31,
        Created = 32,
        Critical = 33,
        CV = 34,
        Date1 = 35,
        Date2 = 36,
        Date3 = 37,
        Date4 = 38,
        Date5 = 39,
        Date6 = 40,
        Date7 = 41,
        Date8 = 42,
        Date9 = 43,
        Date10 = 44,
        Deadline = 45,
        Duration = 46,
        Duration1 = 47,
        Duration2 = 48,
        Duration3 = 49,
        Duration4 = 50,
        Duration5 = 51,
        Duration6 = 52,
        Duration7 = 53,
        Duration8 = 54,
        Duration9 = 55,
        Duration10 = 56,
        DurationEstimated1 = 57,
        DurationEstimated2 = 58,
        DurationEstimated3 = 59,
        DurationEstimated4 = 60,
        DurationEstimated5 = 61,
        DurationEstimated6 = 62,
        DurationEstimated7 = 63,
        DurationEstimated8 = 64,
        DurationEstimated9 = 65,
        DurationEstimated10 = 66,
        DurationVariance = 67,
        EarlyFinish = 68,
        EarlyStart = 69,
        EffortDriven = 70,
        Estimated = 71,
        Finish = 72,
        Finish1 = 73,
        Finish2 = 74,
        Finish3 = 75,
        Finish4 = 76,
        Finish5 = 77,
        Finish6 = 78,
        Finish7 = 79,
        Finish8 = 80,
        Finish9 = 81,
        Finish10 = 82,
        FinishSlack = 83,
        FinishVariance = 84,
        FixedCost = 85,
        FixedCostAccrual = 86,
        Flag1 = 87,
        Flag2 = 88,
        Flag3 = 89,
        Flag4 = 90,
        Flag5 = 91,
        Flag6 = 92,
        Flag7 = 93,
        Flag8 = 94,
        Flag9 = 95,
        Flag10 = 96,
        Flag11 = 97,
        Flag12 = 98,
        Flag13 = 99,
        Flag14 = 100,
        Flag15 = 101,
        Flag16 = 102,
        Flag17 = 103,
        Flag18 = 104,
        Flag19 = 105,
        Flag20 = 106,
        FreeSlack = 107,
        GroupBySummary = 108,
        Hyperlink = 109,
        HyperlinkAddress = 110,
        HyperlinkHREF = 111,
        HyperlinkSubAddress = 112,
        ID = 113,
        IgnoreResourceCalendar = 114,
        LateFinish = 115,
        LateStart = 116,
        LevelIndividualAssignments = 117,
        LevelingCanSplit = 118,
        LevelingDelay = 119,
        LinkedFields = 120,
        Marked = 121,
        Milestone = 122,
        Name = 123,
        Notes = 124,
        Number1 = 125,
        Number2 = 126,
        Number3 = 127,
        Number4 = 128,
        Number5 = 129,
        Number6 = 130,
        Number7 = 131,
        Number8 = 132,
        Number9 = 133,
        Number10 = 134,
        Number11 = 135,
        Number12 = 136,
        Number13 = 137,
        Number14 = 138,
        Number15 = 139,
        Number16 = 140,
        Number17 = 141,
        Number18 = 142,
        Number19 = 143,
        Number20 = 144,
        OutlineCode1 = 145,
        OutlineCode2 = 146,
        OutlineCode3 = 147,
        OutlineCode4 = 148,
        OutlineCode5 = 149,
        OutlineCode6 = 150,
        OutlineCode7 = 151,
        OutlineCode8 = 152,
        OutlineCode9 = 153,
        OutlineCode10 = 154,
        OutlineNumber = 155,
        OutlineLevel = 156,
        Overallocated = 157,
        OvertimeCost = 158,
        OvertimeWork = 159,
        Predecessors = 160,
        PreleveledFinish = 161,
        PreleveledStart = 162,
        Priority = 163,
        Project = 164,
        Recurring = 165,
        RegularWork = 166,
        RemainingCost = 167,
        RemainingDuration = 168,
        RemainingOvertimeCost = 169,
        RemainingOvertimeWork = 170,
        RemainingWork = 171,
        ResourceGroup = 172,
        ResourceInitials = 173,
        ResourceNames = 174,
        ResponsePending = 175,
        Resume = 176,
        Rollup = 177,
        Start = 178,
        Start1 = 179,
        Start2 = 180,
        Start3 = 181,
        Start4 = 182,
        Start5 = 183,
        Start6 = 184,
        Start7 = 185,
        Start8 = 186,
        Start9 = 187,
        Start10 = 188,
        StartSlack = 189,
        StartVariance = 190,
        Stop = 191,
        Subproject = 192,
        SubprojectReadOnly = 193,
        Successors = 194,
        Summary = 195,
        SV = 196,
        TeamStatusPending = 197,
        Text1 = 198,
        Text2 = 199,
        Text3 = 200,
        Text4 = 201,
        Text5 = 202,
        Text6 = 203,
        Text7 = 204,
        Text8 = 205,
        Text9 = 206,
        Text10 = 207,
        Text11 = 208,
        Text12 = 209,
        Text13 = 210,
        Text14 = 211,
        Text15 = 212,
        Text16 = 213,
        Text17 = 214,
        Text18 = 215,
        Text19 = 216,
        Text20 = 217,
        Text21 = 218,
        Text22 = 219,
        Text23 = 220,
        Text24 = 221,
        Text25 = 222,
        Text26 = 223,
        Text27 = 224,
        Text28 = 225,
        Text29 = 226,
        Text30 = 227,
        TotalSlack = 228,
        UniqueID = 229,
        UniqueIDPredecessors = 230,
        UniqueIDSuccessors = 231,
        UpdateNeeded = 232,
        VAC = 233,
        WBS = 234,
        WBSPredecessors = 235,
        WBSSuccessors = 236,
        Work = 237,
        WorkVariance = 238,
        /// <summary>
        /// Not a field but the count of the members above it (238 plus one), usable as a loop bound
        /// or array size.
        /// </summary>
        NumberOfFields = 239
    };

    /// <summary>
    /// Implicit values 0 to 7 in declaration order; inserting a member in the middle shifts every
    /// later value.
    /// </summary>
    [Serializable]
    public enum CriteriaInputType
    {
        Integer,
        Boolean,
        DateTime,
        Double,
        String,
        Operator,
        Field,
        CostNumber
    }

    /// <summary>
    /// Six comparisons with implicit values 0 to 5: GreaterThan 0, GreaterThanOrEqualTo 1, LessThan
    /// 2, LessThanOrEqualTo 3, EqualTo 4, NotEqual 5.
    /// </summary>
    public enum CriteriaOperatorType
    {
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        EqualTo,
        NotEqual
    }

    /// <summary>
    /// Only three comparisons, numbered 0 to 2. Casting by number to CriteriaOperatorType does not
    /// keep the meaning: LessThan (1) becomes GreaterThanOrEqualTo, and EqualTo (2) becomes
    /// LessThan.
    /// </summary>
    public enum DurationEvalutator
    {
        GreaterThan,
        LessThan,
        EqualTo
    }

    /// <summary>
    /// Units that can be used to set or display a duration.
    /// </summary>
    public enum DurationUnits
    {
        /// <summary>
        /// Ordered from smallest to largest unit, Minutes = 0 through Years = 5, so comparing two
        /// values numerically compares unit size.
        /// </summary>
        Minutes, Hours, Days, Weeks, Months, Years
    };

    /// <summary>
    /// Values 0 to 4; LowerIsBetter is 0 and so is the value of an unset field, whereas Criteria's
    /// constructor starts with HigherIsBetter.
    /// </summary>
    public enum GradingType
    {
        LowerIsBetter, HigherIsBetter, Ideal, NoGrade, BooleanGrade
    }
}
