using System;
using System.Collections.Generic;

namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// Everything a renderer needs from one report run: the output items with their scores per
    /// project, and the run's project and task facts.
    /// </summary>
    [Serializable()]
    public class ReportOutput
    {
        public List<ReportOutputItem> OutputItems { get; set; } = new List<ReportOutputItem>();
        public List<string> ProjectKeys { get; set; } = new List<string>();
        public string ReportTypeId { get; set; }
        public DateTime RunDate { get; set; }
        public DateTime StatusDate { get; set; }
        public List<IBelrovelTask> Tasks { get; set; } = new List<IBelrovelTask>();
        public int TotalTasks { get; set; }
        public string FirstTaskName { get; set; }
        public string LastTaskName { get; set; }
        public List<string> ProjectSets { get; set; } = new List<string>();
    }
}
