using GALDEVIOCommon.Objects;

namespace GALDEVIOCommon
{
    /// <summary>
    /// Scoring system used by the criteria.
    /// </summary>
    public enum ScoreType
    {
        /// <summary>
        /// Criteria scoring based upon an algorithm counting task that pass certain conditions.
        /// </summary>
        TaskCount,
        /// <summary>
        /// Criteria scoring based upon percentage either under, at, or over a certain value.
        /// </summary>
        Percentage,
        /// <summary>
        /// Criteria scoring based upon the value of a specific task or project property.
        /// </summary>
        RawValue
    };
}
