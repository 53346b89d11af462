using System;

namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// The score colors possible in the scorecard.
    /// </summary>
    [Serializable()]
    public enum ScorecardColors
    {
        /// <summary>
        /// Score is perfect and considered 100%
        /// </summary>
        ScorecardGreen,
        /// <summary>
        /// Score is less than 100% but greater than or equal to the mediocre score.
        /// </summary>
        ScorecardYellow,
        /// <summary>
        /// Score is less than the mediocre score.
        /// </summary>
        ScorecardRed
    };


}
