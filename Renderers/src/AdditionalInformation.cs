using System.Windows.Forms;

namespace Renderers
{
    /// <summary>
    /// Shows the additional information a criterion gave with its score.
    /// </summary>
    public class AdditionalInformation : Form
    {
        private TextBox textBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

        public AdditionalInformation()
        {
            Text = "Additional Information";
            Controls.Add(textBox);
        }

        public string AdditionalInfo
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }
    }
}
