/*
 * A WPF dialog for a template document, an output folder, a sheet name and a task-sheet flag. The
 * properties are copied into the controls when the window loads. They are copied back only when OK
 * is clicked, so a cancelled dialog leaves the caller's values unchanged.
 */
using System.Windows;

namespace Renderers
{
    /// <summary>
    /// Interaction logic for ExcelGraphicsDriverSettings.xaml
    /// </summary>
    public partial class ExcelGraphicsDriverSettings : Window
    {
        public string TemplateDocument { get; set; }
        public string OutputDirectory { get; set; }
        public string SheetName { get; set; }
        public bool CreateTaskSheets { get; set; }

        public ExcelGraphicsDriverSettings()
        {
            InitializeComponent();
            // Application.Current is null when no WPF Application object exists, so this line
            // needs a running WPF application.
            Owner = Application.Current.MainWindow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxTemplate.Text = TemplateDocument;
            textBoxOutputDirectory.Text = OutputDirectory;
            textBoxSheetName.Text = SheetName;
            checkBoxCreateTaskSheets.IsChecked = CreateTaskSheets;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            TemplateDocument = textBoxTemplate.Text;
            OutputDirectory = textBoxOutputDirectory.Text;
            SheetName = textBoxSheetName.Text;
            // IsChecked is a nullable bool; comparing it with true turns the undetermined state
            // (null) into false.
            CreateTaskSheets = checkBoxCreateTaskSheets.IsChecked == true;
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
