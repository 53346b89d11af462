using System.Windows.Forms;

namespace Renderers
{
    /// <summary>
    /// Shows a criterion's description under its name.
    /// </summary>
    public class HelpForm : Form
    {
        public void Show(string description, string title)
        {
            Text = title;
            Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = description });
            Show();
        }
    }
}
