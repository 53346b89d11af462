using System;
using System.Collections.Generic;

namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// The result of scoring one criterion against one project's tasks. Matched and Total stay -1
    /// until a count is made, which the renderers read as a missing filter.
    /// </summary>
    [Serializable()]
    public class Score
    {
        public float Matched { get; set; } = -1;
        public int Total { get; set; } = -1;
        public float Raw { get; set; }
        public double Percent { get; set; }
        public List<string> MatchedIds { get; set; } = new List<string>();
        public List<TaskInformation> MatchedTasks { get; set; } = new List<TaskInformation>();
        public string ErrorText { get; set; }
        public string CriteriaId { get; set; }
        public string AdditionalInformation { get; set; }
        public bool PrerequisitesSatisfied { get; set; } = true;

        /// <summary>
        /// Percent becomes Matched as a percentage of Total; with no Total it is left as it is.
        /// </summary>
        public void computePercent()
        {
            if (Total > 0)
            {
                Percent = (double)Matched / Total * 100;
            }
        }
    }
}
