/*
 * Dialog that edits five Excel export options held as boolean properties. The caller sets the
 * properties before showing it, Window_Loaded copies them into the matching check boxes, and the
 * OK handler copies the check box states back. Closing the dialog any other way leaves the
 * properties as the caller set them.
 */
using System.Windows;

namespace Renderers
{
    /// <summary>
    /// Interaction logic for ExcelAnalyzerTable.xaml
    /// </summary>
    public partial class ExcelAnalyzerTable : Window
    {
        public bool CreateTaskSheet { get; set; }
        public bool IncludeCriteriaDescriptions { get; set; }
        public bool ColorCells { get; set; }
        public bool BoldRedTasks { get; set; }

        public bool IncludeMatchingTaskIds { get; set; }
        
        public ExcelAnalyzerTable()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            checkBoxBoldRedTasks.IsChecked = BoldRedTasks;
            checkBoxColorCells.IsChecked = ColorCells;
            checkBoxCreateTaskSheets.IsChecked = CreateTaskSheet;
            checkBoxIncludeCriteriaDescriptions.IsChecked = IncludeCriteriaDescriptions;
            checkBoxIncludeMatchingTaskIds.IsChecked = IncludeMatchingTaskIds;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) check box is stored as
            // false. The same rule applies to every option below.
            BoldRedTasks =  checkBoxBoldRedTasks.IsChecked ?? false;
            ColorCells = checkBoxColorCells.IsChecked ?? false;
            CreateTaskSheet = checkBoxCreateTaskSheets.IsChecked ?? false;
            IncludeCriteriaDescriptions = checkBoxIncludeCriteriaDescriptions.IsChecked ?? false;
            IncludeMatchingTaskIds = checkBoxIncludeMatchingTaskIds.IsChecked ?? false;
            // A true DialogResult tells the caller that the properties now hold the user's
            // choices.
            DialogResult = true;
            Close();
        }
    }
}
