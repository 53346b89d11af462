/*
 * Builds a fixed-size dialog, centred on its parent, with a label on top, one row per given task
 * (its ID, project and name), and an OK button that closes it with DialogResult.OK.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GALDEVIOInternal.Objects;

namespace GALDEVIO.Tools
{
    /// <summary>
    /// Lists the tasks that could not be marked for the marked-task filter (tasks of other
    /// files), by unique ID, project and name.
    /// </summary>
    public class ErrorMarkingForm : Form
    {
        public ErrorMarkingForm(List<ErrorTasks> errorTasks)
        {
            Text = "Tasks that could not be marked";
            Width = 500;
            Height = 300;
            StartPosition = FormStartPosition.CenterParent;

            Label label = new Label { Dock = DockStyle.Top, Height = 32, Text = "These tasks could not be marked, so the filter does not show them:" };
            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("UID", 60);
            list.Columns.Add("Project", 150);
            list.Columns.Add("Name", 250);
            foreach (ErrorTasks task in errorTasks)
            {
                list.Items.Add(new ListViewItem(new[] { task.TaskID.ToString(), task.Project, task.TaskName }));
            }
            Button ok = new Button { Dock = DockStyle.Bottom, Text = "OK", DialogResult = DialogResult.OK };
            AcceptButton = ok;

            // The Fill list is added first because docking lays out the controls from the last
            // added back, so the label and button take the top and bottom edges before the list
            // fills the rest.
            Controls.Add(list);
            Controls.Add(label);
            Controls.Add(ok);
        }
    }
}
