using GALDEVIOCommon.Objects;

namespace GALDEVIOCommon
{
    /// <summary>
    /// The different sources for where scoring matrix maybe obtained scoring matrix
    /// </summary>
    public enum ScoringSource
    {
        /// <summary>
        /// Scoring should be obtained from within the project file.
        /// </summary>
        ProjectFile,
        /// <summary>
        /// Scoring should be obtained from the belrovel library.
        /// </summary>
        BelrovelLibrary
    };

}
