using System;
using System.Collections.Generic;

namespace GALDEVIOCommon
{
    /// <summary>
    /// IBelrovelTask is a task wrapper class for cross-provider compatiblity.
    /// </summary>
    public interface IBelrovelTask
    {
        #region properties

        #region Project Properties
        /// <summary>
        /// Actual Cost of Work Performed        
        /// </summary>
        double ACWP { get; }
                
        /// <summary>
        /// Actual duration        
        /// </summary>
        double ActualDuration { get; }
                
        /// <summary>
        /// Actual finish date        
        /// </summary>
        DateTime ActualFinish { get; }
                
        /// <summary>
        /// Actual overtime cost for the task        
        /// </summary>
        double ActualOvertimeCost { get; }
                
        /// <summary>
        /// Actual overtime work        
        /// </summary>
        double ActualOvertimeWork { get; }
                
        /// <summary>
        /// Actual start date        
        /// </summary>
        DateTime ActualStart { get; }
                
        /// <summary>
        /// Actual work        
        /// </summary>
        double ActualWork { get; }
                
        /// <summary>
        /// Baseline cost        
        /// </summary>
        double BaselineCost { get; }
                
        /// <summary>
        /// Baseline duration        
        /// </summary>
        double BaselineDuration { get; }
                
        /// <summary>
        /// Whether the baseline duration is an estimated value        
        /// </summary>
        bool BaselineDurationEstimated { get; }
                
        /// <summary>
        /// Baseline finish date        
        /// </summary>
        DateTime BaselineFinish { get; }
                
        /// <summary>
        /// Baseline start date        
        /// </summary>
        DateTime BaselineStart { get; }
                
        /// <summary>
        /// Baseline work        
        /// </summary>
        double BaselineWork { get; }

        /// <summary>
        /// Budgeted cost of work performed.        
        /// </summary>
        double BCWP { get; }

        /// <summary>
        /// Budgeted cost of work scheduled.        
        /// </summary>
        double BCWS { get; }
                
        /// <summary>
        /// Has this task been sponsor approved        
        /// </summary>
        bool Confirmed { get; }
                
        /// <summary>
        /// Constraint date        
        /// </summary>
        DateTime ConstraintDate { get; }
                
        /// <summary>
        /// Constraint type        
        /// </summary>
        ConstraintType ConstraintType { get; }
                
        /// <summary>
        /// The contact of this task.        
        /// </summary>
        string Contact { get; }
                
        /// <summary>
        /// Cost of the task        
        /// </summary>
        double Cost { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost1 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost2 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost3 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost4 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost5 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost6 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost7 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost8 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost9 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Cost10 { get; }
                
        /// <summary>
        /// Cost variance        
        /// </summary>
        double CostVariance { get; }
                
        /// <summary>
        /// Task created date        
        /// </summary>
        DateTime Created { get; }
                
        /// <summary>
        /// Is this a critical task        
        /// </summary>
        bool Critical { get; }
                
        /// <summary>
        /// Cost variance.        
        /// </summary>
        string CV { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date1 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date2 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date3 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date4 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date5 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date6 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date7 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date8 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date9 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Date10 { get; }
                
        /// <summary>
        /// When this task must be completed.        
        /// </summary>
        string Deadline { get; }
                
        /// <summary>
        /// Duration of the task as provided by the project.        
        /// </summary>
        double Duration { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration1 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration2 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration3 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration4 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration5 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration6 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration7 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration8 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration9 { get; }
                
        /// <summary>
        /// Task custom field        
        /// </summary>
        double Duration10 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated1 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated2 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated3 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated4 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated5 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated6 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated7 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated8 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated9 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool DurationEstimated10 { get; }
               
        /// <summary>
        /// Duration variance        
        /// </summary>
        double DurationVariance { get; }
               
        /// <summary>
        /// Early finish date        
        /// </summary>
        DateTime EarlyFinish { get; }
               
        /// <summary>
        /// Early start date        
        /// </summary>
        DateTime EarlyStart { get; }
               
        /// <summary>
        /// Is this an effort-driven task        
        /// </summary>
        bool EffortDriven { get; }
               
        /// <summary>
        /// Is the duration estimated        
        /// </summary>
        bool Estimated { get; }
               
        /// <summary>
        /// Is this an external task        
        /// </summary>
        bool ExternalTask { get; }
               
        /// <summary>
        /// Task finish date        
        /// </summary>
        DateTime Finish { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish1 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish2 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish3 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish4 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish5 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish6 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish7 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish8 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish9 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Finish10 { get; }
               
        /// <summary>
        /// Free + Total slack        
        /// </summary>
        double FinishSlack { get; }
               
        /// <summary>
        /// Finish variance        
        /// </summary>
        double FinishVariance { get; }
               
        /// <summary>
        /// Fixed cost        
        /// </summary>
        double FixedCost { get; }
               
        /// <summary>
        /// Fixed cost accrual method        
        /// </summary>
        int FixedCostAccrual { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag1 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag2 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag3 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag4 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag5 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag6 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag7 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag8 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag9 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag10 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag11 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag12 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag13 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag14 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag15 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag16 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag17 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag18 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag19 { get; }
               
        /// <summary>
        /// Task custom field        
        /// </summary>
        bool Flag20 { get; }
               
        /// <summary>
        /// Number of days the task can slip with no effect to successors        
        /// </summary>
        double FreeSlack { get; }
               
        /// <summary>
        /// Whether the task should be grouped by its summary task.        
        /// </summary>
        bool GroupBySummary { get; }
               
        /// <summary>
        /// Tasks hyperlink.        
        /// </summary>
        string Hyperlink { get; }
               
        /// <summary>
        /// Tasks hyperlink address.        
        /// </summary>
        string HyperlinkAddress { get; }
               
        /// <summary>
        /// Tasks hyperlink url.        
        /// </summary>
        string HyperlinkHREF { get; }
               
        /// <summary>
        /// Task hyperlink sub-address.        
        /// </summary>
        string HyperlinkSubAddress { get; }
               
        /// <summary>
        /// The ID of the task based on its order in the file.        
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Whether the task is to be scheduled ignoring contact calendar availability.        
        /// </summary>
        bool IgnoreResourceCalendar { get; }

        /// <summary>
        /// Late finish date        
        /// </summary>
        DateTime LateFinish { get; }

        /// <summary>
        /// Late start date        
        /// </summary>
        DateTime LateStart { get; }

        /// <summary>
        /// Whether to level the task based on individual assignment... not used        
        /// </summary>
        bool LevelIndividualAssignments { get; }

        /// <summary>
        /// Whether leveling can split the task        
        /// </summary>
        bool LevelingCanSplit { get; }

        /// <summary>
        /// How much to delay the task using leveling        
        /// </summary>
        double LevelingDelay { get; }

        /// <summary>
        /// Whether the task can be linked        
        /// </summary>
        bool LinkedFields { get; }

        /// <summary>
        /// Whether the task is a marked task        
        /// </summary>
        bool Marked { get; }

        /// <summary>
        /// Whether the task is considered a milestone        
        /// </summary>
        bool Milestone { get; }

        /// <summary>
        /// The tasks name        
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The notes in the task        
        /// </summary>
        string Notes { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number1 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number2 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number3 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number4 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number5 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number6 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number7 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number8 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number9 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number10 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number11 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number12 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number13 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number14 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number15 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number16 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number17 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number18 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number19 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        double Number20 { get; }

        /// <summary>
        /// List of IBelrovelTasks that are children of this task        
        /// </summary>
        List<IBelrovelTask> OutlineChildren { get; set; }

        /// <summary>
        /// The level of this tasks outline        
        /// </summary>
        int OutlineLevel { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode1 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode2 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode3 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode4 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode5 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode6 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode7 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode8 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode9 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string OutlineCode10 { get; }

        /// <summary>
        /// The outline number of this task        
        /// </summary>
        string OutlineNumber { get; }

        /// <summary>
        /// Whether this task has is considered overallocated.        
        /// </summary>
        bool Overallocated { get; }

        /// <summary>
        /// The overtime cost of this task        
        /// </summary>
        double OvertimeCost { get; }

        /// <summary>
        /// The overtime work of this tasks        
        /// </summary>
        double OvertimeWork { get; }

        /// <summary>
        /// The percent complete of this task        
        /// </summary>
        double PercentComplete { get; }

        /// <summary>
        /// The percent work complete of this task        
        /// </summary>
        double PercentWorkComplete { get; }

        /// <summary>
        /// The predecessor of this task        
        /// </summary>
        string Predecessors { get; }

        /// <summary>
        /// The preleveled finish date        
        /// </summary>
        DateTime PreleveledFinish { get; }

        /// <summary>
        /// The preleveled start date        
        /// </summary>
        DateTime PreleveledStart { get; }

        /// <summary>
        /// The priority value of the task        
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// The project name this task is in        
        /// </summary>
        string Project { get; }

        /// <summary>
        /// Whether this task is a recurring task        
        /// </summary>
        bool Recurring { get; }

        /// <summary>
        /// The regular work of the task        
        /// </summary>
        double RegularWork { get; }

        /// <summary>
        /// The remaining cost of the task        
        /// </summary>
        double RemainingCost { get; }

        /// <summary>
        /// The remaining durtion of the task        
        /// </summary>
        double RemainingDuration { get; }

        /// <summary>
        /// The remaining overtime cost of the task        
        /// </summary>
        double RemainingOvertimeCost { get; }

        /// <summary>
        /// The remaining overtime work of the task        
        /// </summary>
        double RemainingOvertimeWork { get; }

        /// <summary>
        /// The remaining work of the task        
        /// </summary>
        double RemainingWork { get; }

        /// <summary>
        /// Any assigned resource groups        
        /// </summary>
        string ResourceGroup { get; }

        /// <summary>
        /// The resource initials of any assigned resources        
        /// </summary>
        string ResourceInitials { get; }

        /// <summary>
        /// The names of the resources involved with this task        
        /// </summary>
        string ResourceNames { get; }

        /// <summary>
        /// List of IResources assigned to this task.        
        /// </summary>
        List<IResource> Resources { get; }

        /// <summary>
        /// Whether there is a response pending on resource assignment status        
        /// </summary>
        bool ResponsePending { get; }

        /// <summary>
        /// Resume date        
        /// </summary>
        DateTime Resume { get; }

        /// <summary>
        /// Rollup task information        
        /// </summary>
        bool Rollup { get; }

        /// <summary>
        /// Task start date        
        /// </summary>
        DateTime Start { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start1 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start2 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start3 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start4 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start5 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start6 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start7 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start8 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start9 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        DateTime Start10 { get; }

        /// <summary>
        /// Free + Total slack        
        /// </summary>
        double StartSlack { get; }

        /// <summary>
        /// Start variance        
        /// </summary>
        double StartVariance { get; }

        /// <summary>
        /// Status date        
        /// </summary>
        DateTime StatusDate { get; set; }

        /// <summary>
        /// The stop date        
        /// </summary>
        DateTime Stop { get; }

        /// <summary>
        /// Whether this is a subproject task        
        /// </summary>
        string Subproject { get; }

        /// <summary>
        /// Is the subproject read only        
        /// </summary>
        bool SubprojectReadOnly { get; }

        /// <summary>
        /// What tasks succeed this task        
        /// </summary>
        string Successors { get; }

        /// <summary>
        /// Is this task a summar task        
        /// </summary>
        bool Summary { get; }

        /// <summary>
        /// Schedule variance        
        /// </summary>
        double SV { get; }

        /// <summary>
        /// Is the teamwork a pending status        
        /// </summary>
        bool TeamStatusPending { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text1 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text2 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text3 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text4 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text5 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text6 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text7 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text8 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text9 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text10 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text11 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text12 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text13 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text14 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text15 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text16 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text17 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text18 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text19 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text20 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text21 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text22 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text23 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text24 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text25 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text26 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text27 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text28 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text29 { get; }

        /// <summary>
        /// Task custom field        
        /// </summary>
        string Text30 { get; }

        /// <summary>
        /// The total slack of this task        
        /// </summary>
        double TotalSlack { get; }

        /// <summary>
        /// The uniquely generated ID for this task        
        /// </summary>
        string UniqueID { get; set; }


        /// <summary>
        /// Qualifier given to Convert, described there as the provider's unique identifier. It is
        /// settable, like UniqueID and unlike most members here, so it can be assigned after
        /// conversion.
        /// </summary>
        string UniqueQualifier { get; set; }

        /// <summary>
        /// The UniqueIDs of the predecessors        
        /// </summary>
        string UniqueIDPredecessors { get; }

        /// <summary>
        /// The UniqueIDs of the succesors        
        /// </summary>
        string UniqueIDSuccessors { get; }

        /// <summary>
        /// UpdateNeeded status        
        /// </summary>
        bool UpdateNeeded { get; }

        /// <summary>
        /// Variance at completion        
        /// </summary>
        string VAC { get; }

        /// <summary>
        /// WBS code of this task        
        /// </summary>
        string WBS { get; }

        /// <summary>
        /// WBS predecessors of this task        
        /// </summary>
        string WBSPredecessors { get; }

        /// <summary>
        /// WBS successors of this task        
        /// </summary>
        string WBSSuccessors { get; }

        /// <summary>
        /// Work of this task        
        /// </summary>
        double Work { get; }

        /// <summary>
        /// Work variance        
        /// </summary>
        double WorkVariance { get; }        

        /// <summary>
        /// The name of this task provider
        /// </summary>
        string TaskProvider { get; }

        #endregion properties
        #endregion properties

        #region methods
        /// <summary>
        /// Called when a task provider has completed loading and tasks are ready to be wrapped.
        /// </summary>
        void Initialize();


        /// <summary>
        /// Checks if the current object passed is convertable to this task.
        /// </summary>
        /// <param name="o">Object to convert</param>
        /// <returns>true if convertable, false otherwise</returns>
        bool CanConvert(Object o);

        /// <summary>
        /// Checks if the current object is convertabe and if it is it performs the conversion using the object provided
        /// </summary>
        /// <param name="o">Task Object</param>
        /// <param name="uniqueQualifier">The provider's unique identifier for the provider</param>
        /// <returns>true if successful, false otherwise</returns>
        bool Convert(Object o, string uniqueQualifier);

        /// <summary>
        /// Indicator that a major error has happened resulting in the failure of the update or conversion operation.
        /// Check LastMessage for the situation regarding the failure situation.
        /// </summary>
        bool HadError { get; }

        /// <summary>
        /// Indicator that a minor error occurred while conversion was occurring.  All processing was
        /// still completed successfully.  An example is a missing value in a property.
        /// </summary>
        bool HadWarning { get; }

        /// <summary>
        /// Contains a potential last message that could be passed back along with a warning or error.
        /// </summary>
        string LastMessage { get; }    

        /// <summary>
        /// Creates a copy of the current IBelrovelTask.
        /// </summary>
        /// <returns>copy of self.</returns>
        IBelrovelTask Copy();
        #endregion methods

    }
}
