namespace GALDEVIO.Tools
{
    /// <summary>
    /// The end of the detail planning period the high-duration metric looks at: none (every task),
    /// six months from the status date, or a date the user enters.
    /// </summary>
    public enum DetailPlanningPeriod
    {
        NoPlanningPeriod,
        SixMonthsFromStatus,
        CustomDateRange
    }
}
