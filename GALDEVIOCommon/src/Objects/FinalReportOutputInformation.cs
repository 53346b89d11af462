using System;

namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// Filled by a renderer with what it produced.
    /// </summary>
    [Serializable()]
    public class FinalReportOutputInformation
    {
        public string FileName { get; set; }
    }
}
