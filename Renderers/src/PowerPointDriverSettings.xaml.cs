/*
 * WPF dialog that edits a PowerPoint template path and an output folder. The caller sets the two
 * properties, shows the window, and reads them back after a true result. The browse buttons change
 * only the text boxes, and only OK copies the boxes back into the properties.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using GALDEVIOInternal;

namespace Renderers
{
    /// <summary>
    /// Interaction logic for PowerPointDriverSettings.xaml
    /// </summary>
    public partial class PowerPointDriverSettings : Window
    {
        public string OutputDirectory { get; set; }
        public string TemplateDocument { get; set; }

        public PowerPointDriverSettings()
        {
            InitializeComponent();
            // Owned by the application's main window, so it stays above that window.
            Owner = Application.Current.MainWindow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only non-empty values replace the text boxes' contents.
            if (!string.IsNullOrEmpty(TemplateDocument))
                textBoxPowerPointTemplate.Text = TemplateDocument;
             if(!string.IsNullOrEmpty(OutputDirectory))
                textBoxOutputDirectory.Text = OutputDirectory;
        }

        private void buttonBrowseTemplate_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog OpenDialog = new OpenFileDialog();
            OpenDialog.Reset();
            OpenDialog.Filter = "PowerPoint Files (*.ppt; *.pptx)|*.ppt;*.pptx";
            // Starts in a "Templates" folder under the location returned by
            // Win32Helper.GetGALDEVIOLocation.
            OpenDialog.InitialDirectory = Path.Combine(Win32Helper.GetGALDEVIOLocation(), "Templates");
            OpenDialog.Multiselect = false;

            // Process input if the user clicked OK.
            if (OpenDialog.ShowDialog() == true)
                textBoxPowerPointTemplate.Text = OpenDialog.FileName;
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            // Starts from the OutputDirectory property, not from what is currently typed in the
            // box.
            folder.SelectedPath = OutputDirectory;
            if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBoxOutputDirectory.Text = folder.SelectedPath;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            OutputDirectory = textBoxOutputDirectory.Text;
            TemplateDocument = textBoxPowerPointTemplate.Text;
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // The properties keep the values the caller set.
            DialogResult = false;
        }
    }
}
