/*
 * Dialog that collects HTML output settings: an output folder, a template file, a list of extra
 * files and a task-sheet flag. The caller sets the properties first, and Window_Loaded shows them
 * in the controls. The add and remove handlers change the AdditionalFiles list directly and then
 * rebind the list box. OK copies the text boxes and the check box back into the properties.
 * Because the list instance itself is edited, file changes remain in the caller's list even when
 * the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using GALDEVIOInternal;

namespace Renderers
{
    /// <summary>
    /// Interaction logic for HTMLDriverSettings.xaml
    /// </summary>
    public partial class HTMLDriverSettings : Window
    {
        public string OutputDirectory { get; set; }
        public string TemplateDocument { get; set; }

        public bool CreateTaskSheets { get; set; }

        /// <summary>
        /// The getter creates this list lazily, so reads never return null. If the field is set to
        /// null, the next read replaces it with a new empty list.
        /// </summary>
        private List<string> additionalFiles;
        public List<string> AdditionalFiles
        {
            get
            {
                if (additionalFiles == null)
                {
                    additionalFiles = new List<string>();
                }
                return additionalFiles;
            }
            set { additionalFiles = value; }
        }

        public HTMLDriverSettings()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A null or empty value leaves whatever the text box already holds.
            if (string.IsNullOrEmpty(TemplateDocument) == false)
            {
                textBoxHTMLTemplate.Text = TemplateDocument;
            }
            if (string.IsNullOrEmpty(OutputDirectory) == false)
            {
                textBoxOutputDirectory.Text = OutputDirectory;
            }

            // The list box shows this same List instance. A List raises no change notifications,
            // so the handlers below reset ItemsSource to refresh it.
            listBoxFileList.ItemsSource = AdditionalFiles;

            checkBoxCreateTaskSheets.IsChecked = CreateTaskSheets;
        }

        private void buttonAddFiles_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Content and Style Files (*.htm; *.html; *.css; *.gif; *.bmp; *.png; *.jpg; *.jpeg)|*.htm;*.html;*.css;*.gif;*.bmp;*.png;*.jpg;*.jpeg|All Files|*.*";
            dialog.Multiselect = true;
            var result = dialog.ShowDialog();
            if (result != null && result.Value == true)
            {
                // Paths are not checked for duplicates, so picking the same file twice adds two
                // entries.
                AdditionalFiles.AddRange(dialog.FileNames.ToList());
                // Clearing ItemsSource first makes the list box rebuild its items from the updated
                // list.
                listBoxFileList.ItemsSource = null;
                listBoxFileList.ItemsSource = AdditionalFiles;
            }
        }

        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            var selectedFiles = listBoxFileList.SelectedItems;

            // RemoveAll drops every entry equal to a selected path. If a path appears twice and
            // only one copy is selected, both copies are removed.
            AdditionalFiles.RemoveAll(
                delegate(string p)
                    {
                        return (selectedFiles.Contains(p));
                    });

            listBoxFileList.ItemsSource = null;
            listBoxFileList.ItemsSource = AdditionalFiles;
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so Remove is enabled only while at
            // least one file is selected.
            buttonRemove.IsEnabled = listBoxFileList.SelectedIndex > -1;
        }

        private void buttonBrowseTemplate_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Reset();
            dialog.Filter = "HTML Files (*.htm; *.html)|*.htm;*.html";
            dialog.Multiselect = false;
            dialog.InitialDirectory = System.IO.Path.Combine(Win32Helper.GetGALDEVIOLocation(), "Templates");
            var result = dialog.ShowDialog();
            if (result != null && result.Value == true)
            {
                textBoxHTMLTemplate.Text = dialog.FileName;
            }
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Browsing starts at the OutputDirectory property, not at the text box, so a path
            // entered since load is not used as the starting folder.
            dialog.SelectedPath = OutputDirectory;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBoxOutputDirectory.Text = dialog.SelectedPath;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The text values are copied as they are, without validation, so an empty box gives an
            // empty string.
            OutputDirectory = textBoxOutputDirectory.Text;
            TemplateDocument = textBoxHTMLTemplate.Text;
            CreateTaskSheets = checkBoxCreateTaskSheets.IsChecked ?? false;
            // Setting DialogResult on a window shown with ShowDialog closes it and returns this
            // value to the caller.
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the text and flag properties unchanged.
            DialogResult = false;
        }
    }
}
