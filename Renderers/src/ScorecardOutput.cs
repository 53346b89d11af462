using System;
using System.Collections.Generic;
using GALDEVIOCommon.Objects;
using Renderers;

namespace GALDEVIOCommon.Outputs
{
    /// <summary>
    /// The scorecard display: one ScoreStrip per output item of the chosen project, with the
    /// strips' filter-link clicks passed on through FilterLinkClicked.
    /// </summary>
    public class ScorecardOutput : ScorecardUserControl
    {
        private Dictionary<string, List<ScoreStrip>> scorecards = new Dictionary<string, List<ScoreStrip>>();

        public event EventHandler<RendererEventArgs> FilterLinkClicked;

        public void AddScorecard(ReportOutput reportOutput, string projectKey)
        {
            List<ScoreStrip> strips = new List<ScoreStrip>();
            foreach (ReportOutputItem item in reportOutput.OutputItems)
            {
                ScoreStrip strip = new ScoreStrip(item.Criteria, item.Score[projectKey], true);
                strip.FilterLinkClicked += (sender, e) => FilterLinkClicked?.Invoke(sender, e);
                strips.Add(strip);
            }
            scorecards[projectKey] = strips;
        }

        public void DisplayScores(string projectKey)
        {
            ScorecardPanel.ShowStrips(scorecards[projectKey]);
        }
    }
}
