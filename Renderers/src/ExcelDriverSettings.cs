/*
 * A Windows Forms dialog that asks for an output file name and an overwrite choice. Both
 * properties read and write the controls directly, so a caller can set the starting values before
 * ShowDialog and read the user's entries afterwards.
 */
using System.Windows.Forms;

namespace Renderers
{
    /// <summary>
    /// Asks for the output file name and whether an existing file may be overwritten.
    /// </summary>
    public class ExcelDriverSettings : Form
    {
        private TextBox textBoxFileName = new TextBox { Dock = DockStyle.Top };
        private CheckBox checkBoxOverwrite = new CheckBox { Dock = DockStyle.Top, Text = "Overwrite" };

        public ExcelDriverSettings()
        {
            Text = "Excel Settings";
            Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // The two buttons set the form's DialogResult, and AcceptButton and CancelButton are
            // set to them, so Enter ends the dialog with OK and Escape ends it with Cancel.
            Controls.AddRange(new Control[] { buttonOK, buttonCancel, checkBoxOverwrite, textBoxFileName });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        public string FileName
        {
            get { return textBoxFileName.Text; }
            set { textBoxFileName.Text = value; }
        }

        public bool Overwrite
        {
            get { return checkBoxOverwrite.Checked; }
            set { checkBoxOverwrite.Checked = value; }
        }
    }
}
