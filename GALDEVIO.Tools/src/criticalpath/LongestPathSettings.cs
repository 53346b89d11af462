using System;

namespace GALDEVIO.Tools.criticalpath
{
    /// <summary>
    /// The choices of the longest path window: where the trace starts and ends, the report
    /// options, and the folder and caption it writes its report and messages with.
    /// </summary>
    public class LongestPathSettings
    {
        public string ApplicationFolder { get; set; }
        public string ApplicationTitle { get; set; }
        public bool LongestPathUseProjectStart { get; set; } = true;
        public bool LongestPathUseProjectEnd { get; set; } = true;
        public bool LongestPathUseSelectedTask { get; set; }
        public DateTime LongestPathStartDate { get; set; }
        public DateTime LongestPathEndDate { get; set; }
        public bool LongestPathUseBaseline { get; set; }
        public bool LongestPathShowOnePath { get; set; }
    }
}
