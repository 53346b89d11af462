using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace Renderers
{
    /// <summary>
    /// Hosts the score strips of one project, one under the other.
    /// </summary>
    public class ScorecardPanel : WindowsFormsHost
    {
        private FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = System.Windows.Forms.FlowDirection.TopDown, WrapContents = false, AutoScroll = true };

        public ScorecardPanel()
        {
            Child = panel;
        }

        public void ShowStrips(List<ScoreStrip> strips)
        {
            panel.Controls.Clear();
            panel.Controls.AddRange(strips.ToArray());
        }
    }
}
