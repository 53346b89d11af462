using System;
using System.Collections.Generic;
using System.Linq;

namespace GALDEVIOCommon
{
    /// <summary>
    /// IResource is a resource wrapper class for cross-provider compatiblity.
    /// </summary>
    public interface IResource
    {
        #region methods
        /// <summary>
        /// Checks if the current object passed is convertable to this task.
        /// </summary>
        /// <param name="o">Object to convert</param>
        /// <returns>true if convertable, false otherwise</returns>
        bool CanConvert(Object o);

        /// <summary>
        /// Checks if the current object passed is convertable to this task and returns the converted object.
        /// </summary>
        /// <param name="o">Object to convert</param>
        /// <returns>IResource from object</returns>
        IResource Convert(Object o);
        #endregion methods

        #region properties

        /// <summary>
        /// Accrual method for the resource.  Start, Milestone, End
        /// </summary>
        AccrueAt AccrueAt { get; }

        /// <summary>
        /// Actual cost of the resource.
        /// </summary>
        double ActualCost { get; }

        /// <summary>
        /// Actual overtime cost for the resource.
        /// </summary>
        double ActualOvertimeCost { get; }

        /// <summary>
        /// Actual overtime work for the resource.
        /// </summary>
        double ActualOvertimeWork { get; }

        /// <summary>
        /// Actual work for the resource.
        /// </summary>
        double ActualWork { get; }

        /// <summary>
        /// Actual Cost of Work Performed
        /// </summary>
        double ACWP { get; }

        /// <summary>
        /// Date the resource is potentially available for assignment to tasks.
        /// </summary>
        DateTime AvailableFrom { get; }

        /// <summary>
        /// Date after which the resource will no longer be available for assignement to tasks.
        /// </summary>
        DateTime AvailableTo { get; }

        /// <summary>
        /// Baseline cost of the resource.
        /// </summary>
        double BaselineCost { get; }

        /// <summary>
        /// Baseline work for the resource.
        /// </summary>
        double BaselineWork { get; }

        /// <summary>
        /// Budgeted Cost of Work Performed.
        /// </summary>
        double BCWP { get; }

        /// <summary>
        /// Budgeted Cost of Work Scheduled.
        /// </summary>
        double BCWS { get; }

        /// <summary>
        /// Can the resource be automatically leveled to resolve resource over-allocations.
        /// </summary>
        bool CanLevel { get; }

        /// <summary>
        /// Code to identify the resource.
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Whether the resource is confirmed.
        /// </summary>
        bool Confirmed { get; }

        /// <summary>
        /// Cost of the work being performed by the resource.
        /// </summary>
        double Cost { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Cost9 { get; }

        /// <summary>
        /// How much it costs to use this resource potnetially on tasks.
        /// </summary>
        double CostPerUse { get; }

        /// <summary>
        /// Schedule cost variance.
        /// </summary>
        double CostVariance { get; }

        /// <summary>
        /// Cost variance.
        /// </summary>
        double CV { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Date9 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Duration9 { get; }

        /// <summary>
        /// E-mail address for the work resource.
        /// </summary>
        string EMailAddress { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Finish9 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag11 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag12 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag13 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag14 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag15 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag16 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag17 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag18 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag19 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag20 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        bool Flag9 { get; }

        /// <summary>
        /// Team or group of this resource.
        /// </summary>
        string Group { get; }

        /// <summary>
        /// Whether custom grouping is summarized.
        /// </summary>
        bool GroupBySummary { get; }

        /// <summary>
        /// Hyperlink address for this resource base.
        /// </summary>
        string Hyperlink { get; }

        /// <summary>
        /// Hyperlink address target.
        /// </summary>
        string HyperlinkAddress { get; }

        /// <summary>
        /// Hyperlink url from the target.
        /// </summary>
        string HyperlinkHREF { get; }

        /// <summary>
        /// Sub-address for the Hyperlink.
        /// </summary>
        string HyperlinkSubAddress { get; }

        /// <summary>
        /// Initials for this resource.
        /// </summary>
        string Initials { get; }

        /// <summary>
        /// The material label of this resource.
        /// </summary>
        string MaterialLabel { get; }

        /// <summary>
        /// Maximum number of units for this resource.
        /// </summary>
        double MaxUnits { get; }

        /// <summary>
        /// Name of this resource.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Notes on this resource.
        /// </summary>
        string Notes { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number11 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number12 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number13 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number14 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number15 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number16 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number17 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number18 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number19 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number20 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        double Number9 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string OutlineCode9 { get; }

        /// <summary>
        /// Whether the resource is overallocated.
        /// </summary>
        bool Overallocated { get; }

        /// <summary>
        /// Total overtime cost for thix resource.
        /// </summary>
        double OvertimeCost { get; }

        /// <summary>
        /// Overtime pay rate for this resource.
        /// </summary>
        double OvertimeRate { get; }

        /// <summary>
        /// Total overtime work for this resource.
        /// </summary>
        double OvertimeWork { get; }

        /// <summary>
        /// List of IPayRates for this resource
        /// </summary>
        List<IPayRate> PayRates { get; }

        /// <summary>
        /// Highest peak units for the resource.
        /// </summary>
        double PeakUnits { get; }

        /// <summary>
        /// Overall percent work complete for this resource.
        /// </summary>
        double PercentWorkComplete { get; }

        /// <summary>
        /// Regular work not including overtime of this resource.
        /// </summary>
        double RegularWork { get; }

        /// <summary>
        /// Remaining cost of work to be performed for this resource.
        /// </summary>
        double RemainingCost { get; }

        /// <summary>
        /// Remaining overtime cost for this resource.
        /// </summary>
        double RemainingOvertimeCost { get; }

        /// <summary>
        /// Remaining overtime work for this resource.
        /// </summary>
        double RemainingOvertimeWork { get; }

        /// <summary>
        /// Remaining work for this resource.
        /// </summary>
        double RemainingWork { get; }

        /// <summary>
        /// Response to a team status pending response.
        /// </summary>
        bool ResponsePending { get; }

        /// <summary>
        /// Standardized pay rate for this resource.
        /// </summary>
        double StandardRate { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        DateTime Start9 { get; }

        /// <summary>
        /// Schedule variance.
        /// </summary>
        string SV { get; }

        /// <summary>
        /// Whether status is pending from a team status update response.
        /// </summary>
        bool TeamStatusPending { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text1 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text10 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text11 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text12 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text13 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text14 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text15 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text16 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text17 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text18 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text19 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text2 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text20 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text21 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text22 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text23 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text24 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text25 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text26 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text27 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text28 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text29 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text3 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text30 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text4 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text5 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text6 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text7 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text8 { get; }

        /// <summary>
        /// Custom field method for the IResource interface.
        /// </summary>
        string Text9 { get; }

        /// <summary>
        /// Unique ID for this resource.
        /// </summary>
        string UniqueID { get; }

        /// <summary>
        /// Whether an update is needed on the resource.
        /// </summary>
        bool UpdateNeeded { get; }

        /// <summary>
        /// Variance at completion.
        /// </summary>
        string VAC { get; }

        /// <summary>
        /// Total work for this resource including overtime work.
        /// </summary>
        double Work { get; }

        /// <summary>
        /// Schedule work variance.
        /// </summary>
        double WorkVariance { get; }

        #endregion properties
    }
}
