/*
 * Compares two MS Project schedule files and shows the differences as an HTML report in an
 * embedded browser. A Compare click reads the chosen key fields on the UI thread and runs a
 * ScheduleCompareTool on a background worker. When the run completes, DisplayResults opens both
 * files in Project, builds the report from the tool's result lists, writes it to
 * schedulecompare.html in the app data folder and loads it into the browser. Count links in the
 * report's summary are data: URLs that the Navigating handler cancels and passes to filter by
 * category name. filter marks the matching tasks in one of the open projects and applies a
 * marked-tasks filter, using the tool, project1 and project2 fields left by the last successful
 * run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using MSProject = Microsoft.Office.Interop.MSProject;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.MSProject;
using GALDEVIO.Tools.filecompare;
using GALDEVIOCommon;
using GALDEVIOInternal;
using GALDEVIOInternal.Objects;
using pculib;

namespace GALDEVIO.Tools
{
    /// <summary>
    /// Interaction logic for ScheduleCompare.xaml
    /// </summary>
    public partial class ScheduleCompare : System.Windows.Window
    {
        /// <summary>
        /// Filled by DisplayResults, each from the project that is active right after its file is
        /// opened, and read by filter when a report link is clicked, so both stay null until a
        /// compare has completed and been displayed.
        /// </summary>
        MSProject.Project project1;
        MSProject.Project project2;
        /// <summary>
        /// Created in Window_Loaded rather than in a constructor, so it is null until the window
        /// has loaded; every handler that writes to it runs after that.
        /// </summary>
        private GALDEVIOInternal.SPLog log;
        /// <summary>
        /// Passed for each optional argument of the COM calls below, so Project keeps its current
        /// setting for every argument that is not given explicitly.
        /// </summary>
        private object missing = System.Reflection.Missing.Value;
        ProjectUtils projectUtils = new ProjectUtils();

        /// <summary>
        /// Refreshed by UpdateCompareButton whenever either file selection changes; DoCompare and
        /// DisplayResults read these fields instead of the controls, so they use the paths as of
        /// the last selection change.
        /// </summary>
        private string file1Path;
        private string file2Path;
        /// <summary>
        /// Last-write times cut to the date by DoCompare and printed in the report's details
        /// section; only the second one is handed to the comparison tool.
        /// </summary>
        private DateTime file1Access;
        private DateTime file2Access;
        /// <summary>
        /// Results of the latest completed calculation; DisplayResults reads its key lists and task
        /// maps to build the report and filter reads them again to choose which tasks to mark.
        /// </summary>
        private ScheduleCompareTool tool;
        /// <summary>
        /// Folder that receives both the log file and the generated report file.
        /// </summary>
        string appDataFolder;
        string appName;

        /// <summary>
        /// The Project application used to open the files and to mark and filter tasks; it either
        /// comes from the first constructor or is launched in Window_Loaded.
        /// </summary>
        MSProject._MSProject app;
        /// <summary>
        /// A new worker is created for each Compare click; the cancel handler checks its state, and
        /// it is also handed to the comparison tool.
        /// </summary>
        private ExtendedBackgroundWorker backgroundWorker;

        /// <summary>
        /// Used when a Project application is already available; it is kept so Window_Loaded does
        /// not launch another one.
        /// </summary>
        public ScheduleCompare(Microsoft.Office.Interop.MSProject._MSProject app, string appDataFolder, string appName)
        {
            this.app = app;
            this.appDataFolder = appDataFolder;
            this.appName = appName;
            // Making the main window the owner keeps this window above it and ties its minimizing
            // and closing to that window, as WPF owned windows behave.
            Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
        }
        /// <summary>
        /// Leaves app null on purpose so Window_Loaded launches a Project instance before any file
        /// is opened.
        /// </summary>
        public ScheduleCompare(string appDataFolder, string appName)
        {            
            app = null;
            this.appDataFolder = appDataFolder;
            this.appName = appName;
            Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
        }

        /// <summary>
        /// Sets up logging, the Project instance, the key-field choices and the saved file
        /// histories before the user can interact.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            log = new GALDEVIOInternal.SPLog(this.appDataFolder, "schedulecompare.log", LogType.Info);

            // Only the second constructor leaves app null; the launched instance is used for every
            // later open, mark and filter call.
            if (this.app == null)
            {
                PCUtil pcUtil = new PCUtil();
                this.app = pcUtil.LaunchProject();
            }
            // Compare is enabled only by UpdateCompareButton once both files exist; Print and Copy
            // are enabled only by DisplayResults after a report has been written, because their
            // scripts exist only inside that page.
            buttonCompare.IsEnabled = false;
            buttonPrint.IsEnabled = false;
            buttonCopyToClipboard.IsEnabled = false;


            // populate the list of possible unique fields
            List<CriteriaFieldType> uniqueFieldChoices = new List<CriteriaFieldType>();
            // UniqueID is always the first choice, followed by the user-definable Text and Number
            // fields, so a task can be matched across schedules on either its built-in ID or a
            // custom field.
            uniqueFieldChoices.Add(CriteriaFieldType.UniqueID);
            uniqueFieldChoices.AddRange(ProjectUtils.GetUserDefinableFieldsOfFieldType("Text"));
            uniqueFieldChoices.AddRange(ProjectUtils.GetUserDefinableFieldsOfFieldType("Number"));
            // The same list instance backs both combo boxes, so both offer identical choices; each
            // box keeps its own selection, and both start at UniqueID.
            comboBoxFile1.ItemsSource = uniqueFieldChoices;
            comboBoxFile2.ItemsSource = uniqueFieldChoices;
            comboBoxFile1.SelectedValue = CriteriaFieldType.UniqueID;            
            comboBoxFile2.SelectedValue = CriteriaFieldType.UniqueID;

            // The settings collections are null when nothing has been saved yet; creating empty
            // ones here lets the ToList calls below and the Clear calls in Window_Closing run
            // without a null check.
            if (Properties.Settings.Default.CompareMRU1 == null)
                Properties.Settings.Default.CompareMRU1 = new System.Collections.Specialized.StringCollection();

            if (Properties.Settings.Default.CompareMRU2 == null)
                Properties.Settings.Default.CompareMRU2 = new System.Collections.Specialized.StringCollection();

            // set the file history for each page
            this.fileHistoryControlFileName1.FileNameHistory = new ObservableCollection<string>(Properties.Settings.Default.CompareMRU1.ToList<string>().ToObservableCollection());
            // Each history control gets its own new collection built from the saved list, so
            // changes in a control reach the settings only when Window_Closing copies them back.
            this.fileHistoryControlFileName2.FileNameHistory = new ObservableCollection<string>(Properties.Settings.Default.CompareMRU2.ToList<string>().ToObservableCollection());

            // Brings this window to the foreground after the setup above, which may have started a
            // Project instance.
            this.Activate();
        }

        /// <summary>
        /// Opens the local help page; any failure is written to the log instead of being shown to
        /// the user.
        /// </summary>
        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The help path is resolved relative to the local install through Win32Helper
                // before it is passed to the Forms help viewer.
                string helpFile = GALDEVIOInternal.Win32Helper.GetLocalPath("help\\tools\\scheduleCompare\\default.htm");
                System.Windows.Forms.Help.ShowHelp(null, helpFile);
            }
            catch (Exception ex)
            {
                log.WriteLogLine(LogType.Error, "Exception in ButtonHelp_Click");
                log.WriteLogLine(LogType.Error, ex.Message);
                log.WriteLogLine(LogType.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts an asynchronous comparison and turns this same button into a Cancel button until
        /// the worker finishes.
        /// </summary>
        private void buttonCompare_Click(object sender, RoutedEventArgs e)
        {
            // The progress bar is reset and enabled here; ProgressChanged moves it during the run
            // and RunWorkerCompleted leaves it at 100.
            this.animatedProgressBar1.Value = 0;
            this.animatedProgressBar1.IsEnabled = true;
            // The compare handler is unhooked and the cancel handler hooked, and
            // RunWorkerCompleted reverses both; removal works because a new delegate to the same
            // method on the same instance compares equal to the attached one.
            this.buttonCompare.Click -= new System.Windows.RoutedEventHandler(this.buttonCompare_Click);
            this.buttonCompare.Click += new System.Windows.RoutedEventHandler(this.buttonCancelCompare_Click);
            buttonCompare.Content = "Cancel";
                       
            // launch the background worker
            backgroundWorker = new ExtendedBackgroundWorker();
            // Progress reporting must be on for ProgressChanged to fire, and cancellation support
            // must be on for the cancel handler's request to be accepted.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            // Handlers are attached to the freshly created worker, so handlers from earlier runs
            // never fire for this one.
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);

            // The key-field selections are read here on the UI thread because WPF controls cannot
            // be read from the worker thread; DoWork receives them through the argument.
            var scSettings = new ScheduleCompareSettings();
            scSettings.UniqueFieldType1 = (CriteriaFieldType)comboBoxFile1.SelectedValue;
            scSettings.UniqueFieldType2 = (CriteriaFieldType)comboBoxFile2.SelectedValue;

            // Returns at once; DoWork runs on a thread-pool thread while this window stays
            // responsive.
            backgroundWorker.RunWorkerAsync(scSettings);
        }

        /// <summary>
        /// Hooked to the Compare button only while a comparison is running.
        /// </summary>
        private void buttonCancelCompare_Click(object sender, RoutedEventArgs e)
        {
            // Acts only while the worker is still busy and no cancellation is already pending, so
            // repeated clicks log and request the stop just once.
            if (backgroundWorker.IsBusy)
            {
                if (!backgroundWorker.CancellationPending)
                {
                    GALDEVIOInternal.Globals.Log.WriteLogLine(LogType.Info, "Cancel clicked during Schedule Compare");
                    backgroundWorker.StopImmediately();
                }
            }
        }

        /// <summary>
        /// Raised on the UI thread that started the worker, so the progress bar can be set
        /// directly.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reports of zero or below are ignored, so the bar is never pushed back to empty
            // partway through a run.
            if (e.ProgressPercentage > 0)
                this.animatedProgressBar1.Value = e.ProgressPercentage;
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run leaves the tool's results incomplete, so no report is built. The
            // progress bar is only disabled. A failed run builds no report either; its error is
            // shown.
            if (e.Cancelled == true)
                this.animatedProgressBar1.IsEnabled = false;
            else if (e.Error != null)
                MessageBox.Show("The schedules could not be compared. " + e.Error.Message);
            else
                DisplayResults();

            // Runs for every outcome (cancelled, failed or finished), so the bar always ends at
            // 100 and the button always returns to Compare with its original handler.
            this.animatedProgressBar1.Value = 100;
            // Reverses the handler swap done in buttonCompare_Click.
            this.buttonCompare.Click += new System.Windows.RoutedEventHandler(this.buttonCompare_Click);
            this.buttonCompare.Click -= new System.Windows.RoutedEventHandler(this.buttonCancelCompare_Click);
            buttonCompare.Content = "Compare";
        }

        /// <summary>
        /// Runs on the worker thread; an exception thrown by DoCompare reaches RunWorkerCompleted
        /// as e.Error instead of crashing the window.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the ScheduleCompareSettings object from the event arguments.
            ScheduleCompareSettings settings =
                e.Argument as ScheduleCompareSettings;

            // The worker thread reads only the settings and the path fields; the combo boxes are
            // not touched here.
            DoCompare(settings);
        }

        /// <summary>
        /// Calls the printPage function defined in the report's script block; the button is enabled
        /// only after a report page has been loaded.
        /// </summary>
        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserResults.InvokeScript("printPage");            
        }

        /// <summary>
        /// Called on every file-selection change in either history control.
        /// </summary>
        private void UpdateCompareButton()
        {
            file1Path = fileHistoryControlFileName1.SelectedFile;
            file2Path = fileHistoryControlFileName2.SelectedFile;

            // Both paths must be non-empty and name files that exist right now; for example, a
            // stale history entry for a deleted file keeps Compare disabled.
            if (!String.IsNullOrEmpty(file1Path) && !String.IsNullOrEmpty(file2Path) &&
                File.Exists(file1Path) && File.Exists(file2Path))
                buttonCompare.IsEnabled = true;
            else
                buttonCompare.IsEnabled = false;
        }

        /// <summary>
        /// Every task name, project name and identifier goes through this encoder before entering
        /// the report, so a name like R&amp;D &lt;phase 1&gt; is written as R&amp;amp;D
        /// &amp;lt;phase 1&amp;gt; and cannot break the page markup.
        /// </summary>
        private static string HtmlText(string value)
        {
            return System.Net.WebUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Builds, but does not show, a single-selection open dialog that lists .mpp files first
        /// and appends .mpp when a typed name has no extension.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog BuildOpenFileDialog()
        {
            System.Windows.Forms.OpenFileDialog dlgOpen = new System.Windows.Forms.OpenFileDialog();
            dlgOpen.AddExtension = true;
            dlgOpen.DefaultExt = "mpp";
            dlgOpen.Filter = "Microsoft Project Files (*.mpp)|*.mpp|All Files (*.*)|*.*";
            dlgOpen.FilterIndex = 0;
            dlgOpen.Multiselect = false;

            return dlgOpen;
        }

        /// <summary>
        /// Runs on the worker thread and leaves its outcome in the tool field.
        /// </summary>
        private void DoCompare(ScheduleCompareSettings scSettings)
        {

            // file1Path and file2Path come from the last UpdateCompareButton call, which only
            // enabled Compare after confirming that both files existed.
            FileInfo fileInfo1 = new FileInfo(file1Path);
            FileInfo fileInfo2 = new FileInfo(file2Path);
            // .Date drops the time of day, so a file last written at 14:35 is reported and passed
            // on as midnight of that day.
            file1Access = fileInfo1.LastWriteTime.Date;
            file2Access = fileInfo2.LastWriteTime.Date;
     
            // Only the second file's date is passed on. The report notes that the last-modified
            // date stands in when a schedule has no status date. The field takes the new tool only
            // once it is filled, so the shown report's links keep reading the previous run.
            ScheduleCompareTool compareTool = new ScheduleCompareTool(file1Path, file2Path, file2Access,
                scSettings.UniqueFieldType1, scSettings.UniqueFieldType2, backgroundWorker);            
            // Calculate runs entirely on this thread; if it throws, tool is not replaced and the
            // exception reaches RunWorkerCompleted as e.Error.
            compareTool.Calculate();
            tool = compareTool;
        }

        /// <summary>
        /// Runs on the UI thread after a successful calculation; it renders the tool's results and
        /// enables Print and Copy only if the report file can be written.
        /// </summary>
        private void DisplayResults()
        {            
            // The order matters: each project is taken as the active one immediately after its own
            // file is opened, so opening the second file first would swap project1 and project2.
            ProjectUtils.TryOpenFile(this.app, this.file1Path, false);
            project1 = ProjectUtils.TryGetActiveProject(app);
            ProjectUtils.TryOpenFile(this.app, this.file2Path, false);
            project2 = ProjectUtils.TryGetActiveProject(app);
            // Opening files in Project can take focus away, so this window is brought back to the
            // front before the report appears.
            this.Activate();

            // The second key field labels tasks taken from the second schedule; the first key
            // field is used only for removed tasks, which exist only in the first schedule.
            CriteriaFieldType uniqueFieldType1 = (CriteriaFieldType)comboBoxFile1.SelectedValue;
            CriteriaFieldType uniqueFieldType2 = (CriteriaFieldType)comboBoxFile2.SelectedValue;
            // setup the html string
            StringBuilder builder = new StringBuilder();
            // The page is assembled as one XHTML string: head with script and styles, a sidebar of
            // contents, then the main content sections.
            builder.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            builder.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            builder.AppendLine("<head>");
            builder.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
            builder.AppendLine("<title>Belrovel Project Analyzer - Schedule Comparison Tool</title>");
            // These function names must match the names passed to InvokeScript by the Print and
            // Copy buttons.
            builder.AppendLine("<script type=\"text/javascript\"> ");
            builder.AppendLine("function printPage() { window.print(); } ");

            builder.AppendLine("function copy_to_clipboard() ");
            builder.AppendLine("{ ");
            // Selecting everything, copying and then clearing the selection puts the whole report
            // on the clipboard without leaving it highlighted.
            builder.AppendLine("document.execCommand(\"SelectAll\") ");
            builder.AppendLine("document.execCommand(\"Copy\") ");
            builder.AppendLine("document.execCommand(\"Unselect\") ");
            builder.AppendLine("} ");
            builder.AppendLine("</script> ");

            // The CSS lays out a fixed-width centered container with a floating left sidebar and a
            // main column whose left margin leaves room for it.
            builder.AppendLine("<style type=\"text/css\"> ");
            builder.AppendLine("<!-- ");
            builder.AppendLine("body  {font: 80% Verdana, Arial, Helvetica, sans-serif; background: white; margin: 0; padding: 0; text-align: center; color: #000000;}"); //most visible content here
            builder.AppendLine(".twoColElsLtHdr #container { width: 60em; background: #FFFFFF; margin: 0 auto; border: 1px solid #000000; text-align: left;} "); //page width and background color here
            builder.AppendLine(".twoColElsLtHdr #header { background: #DDDDDD; padding: 0 10px; } "); //page headline
            builder.AppendLine(".twoColElsLtHdr #header h1 { margin: 0; padding: 10px 0; }");
            builder.AppendLine(".twoColElsLtHdr #sidebar1 {	float: left; width: 18em; background: #EBEBEB; padding: 15px 0; }"); //menu(left) background and padding here 
            builder.AppendLine(".twoColElsLtHdr #sidebar1 h3, .twoColElsLtHdr #sidebar1 p {	margin-left: 10px; margin-right: 10px;}");
            builder.AppendLine(".twoColElsLtHdr #mainContent {margin: 0 1.5em 0 19em; } "); //padding that puts the text body (right side) here
            builder.AppendLine(".twoColElsLtHdr #footer { padding: 0 10px; background:#DDDDDD;} "); //footer padding
            builder.AppendLine(".twoColElsLtHdr #footer p {	margin: 0; padding: 10px 0; }");		
            builder.AppendLine(".fltrt { float: right;	margin-left: 8px;}");
            builder.AppendLine(".fltlft { float: left;	margin-right: 8px;}");
            builder.AppendLine(".clearfloat { clear:both; height:0; font-size: 1px; line-height: 0px;}");
            builder.AppendLine(".style1 {color: #FF0000;font-weight: bold;}");
            builder.AppendLine(".style2 {color: #990000}");

            builder.AppendLine(".noncompliant {color: red; font-weight: bold; }");
            builder.AppendLine(".compliant {color: DarkGreen; font-weight: bold; }");
           

            builder.AppendLine("--> ");
            builder.AppendLine("</style>");
            // This mark-of-the-web line makes the browser control treat the local file as
            // Internet-zone content, so its script can run for the Print and Copy buttons instead
            // of being blocked as local content.
            builder.AppendLine("<!-- saved from url=(0014)about:internet -->");
            builder.AppendLine("</head>");
            // The body class matches the .twoColElsLtHdr selectors defined above, which is what
            // applies the layout.
            builder.AppendLine("<body class=\"twoColElsLtHdr\">");

            builder.AppendLine("<div id=\"container\">");
            builder.AppendLine(" <div id=\"header\"><h1>Schedule Comparison Tool</h1></div>");
            // table of contents links
            builder.AppendLine("<div id=\"sidebar1\"><h3>Contents</h3>");
            // Each category link is added only when that category has tasks, the same condition
            // under which its anchored section is written below, so every link has a matching
            // target.
            builder.AppendLine("<p><a href=\"#details\">Report Details</a></p>");
            builder.AppendLine("<p><a href=\"#summary\">Summary</a></p>");
            if (tool.AddedTasks.Count > 0)
                builder.AppendLine("<p><a href=\"#added\">Added</a></p>");
            if (tool.RemovedTasks.Count > 0)
                builder.AppendLine("<p><a href=\"#removed\">Removed</a></p>");
            if (tool.DidNotStartKeys.Count > 0)
                builder.AppendLine("<p><a href=\"#didnotstart\">Should Have Started, Did Not</a></p>");
            if (tool.DidNotFinishKeys.Count > 0)
                builder.AppendLine("<p><a href=\"#didnotfinish\">Should Have Finished, Did Not</a></p>");
            if (tool.ShouldNotHaveStartedKeys.Count > 0)
                builder.AppendLine("<p><a href=\"#started\">Started, Should Not Have</a></p>");
            if (tool.ShouldNotHaveFinishedKeys.Count > 0)
                builder.AppendLine("<p><a href=\"#finished\">Finished, Should Not Have</a></p>");
            if (tool.StartChangedKeys.Count > 0)
                builder.AppendLine("<p><a href=\"#startchanged\">Start Date Changed</a></p>");
            if (tool.FinishChangedKeys.Count > 0)
                builder.AppendLine("<p><a href=\"#finishchanged\">Finish Date Changed</a></p>");
            if (tool.DurationChangedKeys.Count > 0)
                builder.AppendLine("<p><a href=\"#durationchanged\">Duration Changed</a></p>");
            builder.AppendLine("</div>");            

            // Sections follow in a fixed order: details, summary, then one section per non-empty
            // category.
            builder.AppendLine("<div id=\"mainContent\">");
            // report details
            builder.AppendLine("<a name=\"details\"></a>");
            builder.AppendLine("<h2>Report Details</h2>");
            // The report date is today's date on this machine, not a date taken from either
            // schedule.
            builder.AppendLine("<p>Date of Report: <strong>" + DateTime.Now.ToShortDateString() + "</strong></p>");
            // A status date equal to DateTime.MinValue means the schedule has none, and N/A is
            // shown in its place.
            builder.AppendLine("<p>Schedule 1: <strong>" + HtmlText(project1.Name) + "</strong><br/>Status Date: <strong>" +
                (tool.P1StatusDate != DateTime.MinValue ? tool.P1StatusDate.ToShortDateString() : "N/A") +
                "</strong><br/>Last Modified: <strong>" + file1Access.ToShortDateString() + "</strong></p>");
            builder.AppendLine("<p>Schedule 2: <strong>" + HtmlText(project2.Name) + "</strong><br/>Status Date: <strong>" +
                (tool.P2StatusDate != DateTime.MinValue ? tool.P2StatusDate.ToShortDateString() : "N/A") +
                "</strong><br/>Last Modified: <strong>" + file2Access.ToShortDateString() + "</strong></p>");

            // Builds the subject of one note; for example, a missing first status date alone gives
            // Schedule 1, a missing second alone gives Schedule 2, and both missing give Schedule
            // 1 and Schedule 2.
            if (tool.P1StatusDate == DateTime.MinValue || tool.P2StatusDate == DateTime.MinValue)
            {
                string s = "";
                if (tool.P1StatusDate == DateTime.MinValue)
                    s = "Schedule 1";
                if (tool.P2StatusDate == DateTime.MinValue)
                {
                    // If the first schedule already set the text, the second is appended to it
                    // instead of replacing it.
                    if (s.Length == 0)
                        s = "Schedule 2";
                    else
                        s = s + " and Schedule 2";
                }

                builder.AppendLine("<p><i>Note: " + s + " did not have a status date. The date the file was last modified was used instead.</i></p>");                
            }

            // report summary
            builder.AppendLine("<a name=\"summary\"></a>");
            // The summary table has one row per category with the matched count and what each
            // schedule showed for those tasks.
            builder.AppendLine("<h2>Summary</h2>");
            // When the second schedule has no status date, its last-modified date is shown here as
            // the cutoff, as the comparison used it.
            builder.AppendLine("<p><i>Note: The Status Date of the second schedule is used in comparisons. For example, \"Scheduled to Start\" includes tasks scheduled to start by " +
                (tool.P2StatusDate != DateTime.MinValue ? tool.P2StatusDate.ToShortDateString() : file2Access.ToShortDateString()) + ".</i></p>");
            // The table holds four columns: category, matched count, first schedule state and
            // second schedule state.
            builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
            builder.AppendLine("<tr>");
            builder.AppendLine("<td><strong>Comparison</strong></td>");
            builder.AppendLine("<td><strong>Matched</strong></td>");
            builder.AppendLine("<td><strong>First Schedule</strong></td>");
            builder.AppendLine("<td><strong>Second Schedule</strong></td>");
            builder.AppendLine("</tr>");

            // A non-zero count becomes a data: link whose text after the comma is a category name;
            // the Navigating handler cancels the navigation and passes that name to filter, so
            // these names must match the strings compared there.
            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Added</td>");
            if (tool.AddedTasks.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,AddedTasks\">" + tool.AddedTasks.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</td>");
            builder.AppendLine("<td valign=\"top\">Missing</td>");
            builder.AppendLine("<td valign=\"top\">Present</td>");
            builder.AppendLine("</tr>");

            builder.AppendLine("<tr>");
            // Removed tasks are the only category whose filter link marks tasks in the first
            // schedule instead of the second.
            builder.AppendLine("<td valign=\"top\">Removed</td>");
            if (tool.RemovedTasks.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,RemovedTasks\">" + tool.RemovedTasks.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</td>");
            builder.AppendLine("<td valign=\"top\">Present</td>");
            builder.AppendLine("<td valign=\"top\">Missing</td>");
            builder.AppendLine("</tr>");

            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Should Have Started, Did Not Start</td>");
            // With zero tasks no link is written, so a category with nothing to show can never
            // start filtering.
            if (tool.DidNotStartKeys.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,DidNotStart\">" + tool.DidNotStartKeys.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</a></td>");
            builder.AppendLine("<td valign=\"top\">Scheduled to start</td>");
            builder.AppendLine("<td valign=\"top\">Had not started</td>");
            builder.AppendLine("</tr>");

            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Should Have Finished, Did Not Finish</td>");
            if (tool.DidNotFinishKeys.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,DidNotFinish\">" + tool.DidNotFinishKeys.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</a></td>");
            builder.AppendLine("<td valign=\"top\">Scheduled to finish</td>");
            builder.AppendLine("<td valign=\"top\">Had not finished</td>");
            builder.AppendLine("</tr>");

            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Started, Should Not Have Started</td>");
            if (tool.ShouldNotHaveStartedKeys.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,ShouldNotHaveStarted\">" + tool.ShouldNotHaveStartedKeys.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</a></td>");
            builder.AppendLine("<td valign=\"top\">Not scheduled to start</td>");
            builder.AppendLine("<td valign=\"top\">Started</td>");
            builder.AppendLine("</tr>");

            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Finished, Should Not Have Finished</td>");
            if (tool.ShouldNotHaveFinishedKeys.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,ShouldNotHaveFinished\">" + tool.ShouldNotHaveFinishedKeys.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</a></td>");
            builder.AppendLine("<td valign=\"top\">Not scheduled to finish</td>");
            builder.AppendLine("<td valign=\"top\">Finished</td>");
            builder.AppendLine("</tr>");

            // The last three rows span the two schedule columns with a single description because
            // they compare a value between schedules instead of a state in each.
            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Start Date Changed</td>");
            if (tool.StartChangedKeys.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,StartChanged\">" + tool.StartChangedKeys.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</a></td>");
            builder.AppendLine("<td valign=\"top\" colspan=\"2\">Start date changed from the first to second schedule.</td>");
            builder.AppendLine("</tr>");

            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Finish Date Changed</td>");
            if (tool.FinishChangedKeys.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,FinishChanged\">" + tool.FinishChangedKeys.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</a></td>");
            builder.AppendLine("<td valign=\"top\" colspan=\"2\">Finish date changed from the first to second schedule.</td>");
            builder.AppendLine("</tr>");

            builder.AppendLine("<tr>");
            builder.AppendLine("<td valign=\"top\">Duration Changed</td>");
            if (tool.DurationChangedKeys.Count > 0)
                builder.AppendLine("<td valign=\"top\"><a href=\"data:text/html;charset=utf-8,DurationChanged\">" + tool.DurationChangedKeys.Count.ToString() + " tasks</a></td>");
            else
                builder.AppendLine("<td valign=\"top\">0 tasks</a></td>");
            builder.AppendLine("<td valign=\"top\" colspan=\"2\">The duration changed from the first to second schedule.</td>");
            builder.AppendLine("</tr>");
            builder.AppendLine("</table></p>");            

            // added tasks
            if (tool.AddedTasks.Count > 0)
            {
                // Added tasks exist only in the second schedule, so their identifier is read with
                // the second schedule's key field.
                builder.AppendLine("<a name=\"added\"></a>");
                builder.AppendLine("<h2>Added Tasks</h2>");
                builder.AppendLine("<p>The following tasks were present in the second schedule but were not present in the first schedule.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Finish</strong></td>");
                builder.AppendLine("</tr>");

                // Each entry maps a key value to a task; the key itself is not printed, and the
                // identifier is read from the task through the chosen field.
                foreach (object key in tool.AddedTasks.Keys)
                {
                    Task t = tool.AddedTasks[key];
                    // A finish that parses to DateTime.MinValue is printed as a non-breaking
                    // space, so the cell stays visible instead of collapsing.
                    System.DateTime date = ProjectUtils.ParseProjectDate(t.Finish);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (date == DateTime.MinValue ? "&nbsp;" : date.ToShortDateString()) + "</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // removed tasks
            if (tool.RemovedTasks.Count > 0)
            {
                // Removed tasks exist only in the first schedule, so their identifier is read with
                // the first schedule's key field.
                builder.AppendLine("<a name=\"removed\"></a>");
                builder.AppendLine("<h2>Removed Tasks</h2>");
                builder.AppendLine("<p>The following tasks were present in the first schedule but were not present in the second schedule.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Finish</strong></td>");
                builder.AppendLine("</tr>");

                foreach (object key in tool.RemovedTasks.Keys)
                {
                    Task t = tool.RemovedTasks[key];
                    System.DateTime date = ProjectUtils.ParseProjectDate(t.Finish);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType1, t).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (date == DateTime.MinValue ? "&nbsp;" : date.ToShortDateString()) + "</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // did not start
            if (tool.DidNotStartKeys.Count > 0)
            {
                // For each matched key, the task is fetched from both schedules' task maps; the
                // row shows the second schedule's name and identifier alongside the dates from
                // both.
                builder.AppendLine("<a name=\"didnotstart\"></a>");
                builder.AppendLine("<h2>Should Have Started, Did Not</h2>");
                builder.AppendLine("<p>The following tasks were said to start in the first schedule by the status date of the second schedule but did not start by this date in the second schedule.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Schedule 1 Start</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Start</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Actual Start</strong></td>");
                builder.AppendLine("</tr>");

                // The same key is used for the first schedule's map and the second's, so the key
                // value must be the one under which the tool stored the task in both.
                foreach (object key in tool.DidNotStartKeys)
                {
                    Task t1 = tool.P1Tasks[key];
                    Task t2 = tool.P2Tasks[key];

                    System.DateTime start1 = ProjectUtils.ParseProjectDate(t1.Start);
                    System.DateTime start2 = ProjectUtils.ParseProjectDate(t2.Start);
                    // Any of these three dates that parses to DateTime.MinValue is printed as a
                    // blank cell.
                    System.DateTime actualstart2 = ProjectUtils.ParseProjectDate(t2.ActualStart);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t2.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t2).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (start1 == DateTime.MinValue ? "&nbsp;" : start1.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (start2 == DateTime.MinValue ? "&nbsp;" : start2.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (actualstart2 == DateTime.MinValue ? "&nbsp;" : actualstart2.ToShortDateString()) + "</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // did not finish
            if (tool.DidNotFinishKeys.Count > 0)
            {
                // Mirrors the did-not-start section, comparing finish and actual finish instead of
                // start and actual start.
                builder.AppendLine("<a name=\"didnotfinish\"></a>");
                builder.AppendLine("<h2>Should Have Finished, Did Not</h2>");
                builder.AppendLine("<p>The following tasks were said to finish in the first schedule by the status date of the second schedule but did not finish by this date in the second schedule.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Schedule 1 Finish</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Finish</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Actual Finish</strong></td>");
                builder.AppendLine("</tr>");

                foreach (object key in tool.DidNotFinishKeys)
                {
                    Task t1 = tool.P1Tasks[key];
                    Task t2 = tool.P2Tasks[key];

                    System.DateTime finish1 = ProjectUtils.ParseProjectDate(t1.Finish);
                    System.DateTime finish2 = ProjectUtils.ParseProjectDate(t2.Finish);
                    System.DateTime actualfinish2 = ProjectUtils.ParseProjectDate(t2.ActualFinish);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t2.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t2).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (finish1 == DateTime.MinValue ? "&nbsp;" : finish1.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (finish2 == DateTime.MinValue ? "&nbsp;" : finish2.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (actualfinish2 == DateTime.MinValue ? "&nbsp;" : actualfinish2.ToShortDateString()) + "</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // should not have started
            if (tool.ShouldNotHaveStartedKeys.Count > 0)
            {
                // Uses the same columns as did-not-start, but lists tasks that started in the
                // second schedule although the first did not plan them to start by the cutoff.
                builder.AppendLine("<a name=\"started\"></a>");
                builder.AppendLine("<h2>Started, Should Not Have</h2>");
                builder.AppendLine("<p>The following tasks were not scheduled to start in the first schedule by the status date of the second schedule but did start by this date in the second schedule.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Schedule 1 Start</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Start</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Actual Start</strong></td>");
                builder.AppendLine("</tr>");

                foreach (object key in tool.ShouldNotHaveStartedKeys)
                {
                    Task t1 = tool.P1Tasks[key];
                    Task t2 = tool.P2Tasks[key];

                    System.DateTime start1 = ProjectUtils.ParseProjectDate(t1.Start);
                    System.DateTime start2 = ProjectUtils.ParseProjectDate(t2.Start);
                    System.DateTime actualstart2 = ProjectUtils.ParseProjectDate(t2.ActualStart);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t2.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t2).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (start1 == DateTime.MinValue ? "&nbsp;" : start1.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (start2 == DateTime.MinValue ? "&nbsp;" : start2.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (actualstart2 == DateTime.MinValue ? "&nbsp;" : actualstart2.ToShortDateString()) + "</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // should not have finished
            if (tool.ShouldNotHaveFinishedKeys.Count > 0)
            {
                // Uses the same columns as did-not-finish, but lists tasks that finished in the
                // second schedule although the first did not plan them to finish by the cutoff.
                builder.AppendLine("<a name=\"finished\"></a>");
                builder.AppendLine("<h2>Finished, Should Not Have</h2>");
                builder.AppendLine("<p>The following tasks were not scheduled to finish in the first schedule by the status date of the second schedule but did finish by this date in the second schedule.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Schedule 1 Finish</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Finish</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Actual Finish</strong></td>");
                builder.AppendLine("</tr>");

                foreach (object key in tool.ShouldNotHaveFinishedKeys)
                {
                    Task t1 = tool.P1Tasks[key];
                    Task t2 = tool.P2Tasks[key];

                    System.DateTime finish1 = ProjectUtils.ParseProjectDate(t1.Finish);
                    System.DateTime finish2 = ProjectUtils.ParseProjectDate(t2.Finish);
                    System.DateTime actualfinish2 = ProjectUtils.ParseProjectDate(t2.ActualFinish);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t2.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t2).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (finish1 == DateTime.MinValue ? "&nbsp;" : finish1.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (finish2 == DateTime.MinValue ? "&nbsp;" : finish2.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (actualfinish2 == DateTime.MinValue ? "&nbsp;" : actualfinish2.ToShortDateString()) + "</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // start changed
            if (tool.StartChangedKeys.Count > 0)
            {
                // Lists each task whose start moved, with both starts and the signed difference in
                // days (second minus first).
                builder.AppendLine("<a name=\"startchanged\"></a>");
                builder.AppendLine("<h2>Start Date Changed</h2>");
                builder.AppendLine("<p>The following tasks have different start dates in the first and second schedules.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Schedule 1 Start</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Start</strong></td>");
                builder.AppendLine("<td><strong>Difference</strong></td>");
                builder.AppendLine("</tr>");

                foreach (object key in tool.StartChangedKeys)
                {
                    Task t1 = tool.P1Tasks[key];
                    Task t2 = tool.P2Tasks[key];

                    System.DateTime start1 = ProjectUtils.ParseProjectDate(t1.Start);
                    System.DateTime start2 = ProjectUtils.ParseProjectDate(t2.Start);
                    // The difference stays zero when either date is missing, so such a row prints
                    // 0 days; a later start in the second schedule gives a positive number.
                    System.TimeSpan ts = new System.TimeSpan();
                    if (start1 != DateTime.MinValue && start2 != DateTime.MinValue)
                        ts = start2.Subtract(start1);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t2.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t2).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (start1 == DateTime.MinValue ? "&nbsp;" : start1.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (start2 == DateTime.MinValue ? "&nbsp;" : start2.ToShortDateString()) + "</td>");
                    // Days counts whole days only, truncated toward zero; for example, 2 days 16
                    // hours prints as 2 and minus 30 hours prints as -1.
                    builder.AppendLine("<td>" + ts.Days + " days</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // finish changed
            if (tool.FinishChangedKeys.Count > 0)
            {
                // Same layout as the start section, applied to finish dates, with the same zero
                // difference when either date is missing.
                builder.AppendLine("<a name=\"finishchanged\"></a>");
                builder.AppendLine("<h2>Finish Date Changed</h2>");
                builder.AppendLine("<p>The following tasks have different finish dates in the first and second schedules.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Schedule 1 Finish</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Finish</strong></td>");
                builder.AppendLine("<td><strong>Difference</strong></td>");
                builder.AppendLine("</tr>");

                foreach (object key in tool.FinishChangedKeys)
                {
                    Task t1 = tool.P1Tasks[key];
                    Task t2 = tool.P2Tasks[key];

                    System.DateTime finish1 = ProjectUtils.ParseProjectDate(t1.Finish);
                    System.DateTime finish2 = ProjectUtils.ParseProjectDate(t2.Finish);
                    System.TimeSpan ts = new System.TimeSpan();
                    if (finish1 != DateTime.MinValue && finish2 != DateTime.MinValue)
                        ts = finish2.Subtract(finish1);

                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t2.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t2).ToString()) + "</td>");
                    builder.AppendLine("<td>" + (finish1 == DateTime.MinValue ? "&nbsp;" : finish1.ToShortDateString()) + "</td>");
                    builder.AppendLine("<td>" + (finish2 == DateTime.MinValue ? "&nbsp;" : finish2.ToShortDateString()) + "</td>");
                    // As in the start section, part days are dropped, so a finish that moved by 10
                    // hours prints 0 days even though the task appears in this list.
                    builder.AppendLine("<td>" + ts.Days + " days</td>");
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }

            // duration changed
            if (tool.DurationChangedKeys.Count > 0)
            {
                // Durations are printed as fractional days instead of whole days, so a small
                // change still shows a non-zero difference.
                builder.AppendLine("<a name=\"durationchanged\"></a>");
                builder.AppendLine("<h2>Duration Changed</h2>");
                builder.AppendLine("<p>The following tasks have different durations between the first and second schedules.</p>");
                builder.AppendLine("<p><table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr>");
                builder.AppendLine("<td><strong>Task</strong></td>");
                builder.AppendLine("<td align=\"center\"><strong>Unique Identifier</strong></td>");
                builder.AppendLine("<td><strong>Schedule 1 Duration</strong></td>");
                builder.AppendLine("<td><strong>Schedule 2 Duration</strong></td>");
                builder.AppendLine("<td><strong>Difference</strong></td>");
                builder.AppendLine("</tr>");

                foreach (object key in tool.DurationChangedKeys)
                {
                    Task t1 = tool.P1Tasks[key];
                    Task t2 = tool.P2Tasks[key];

                    // The parsed duration is divided by 480, sixty minutes times eight hours; for
                    // example, 2400 gives 5 days and 600 gives 1.25 days.
                    double dur1 = ProjectUtils.ParseProjectDouble(t1.Duration) / (60.0 * 8.0);
                    double dur2 = ProjectUtils.ParseProjectDouble(t2.Duration) / (60.0 * 8.0);
                    // The difference is second minus first, so a shortened task gives a negative
                    // number, e.g. 1.25 minus 5 gives -3.75.
                    double difference = dur2 - dur1;
                    
                    builder.AppendLine("<tr>");
                    builder.AppendLine("<td>" + HtmlText(t2.Name) + "</td>");
                    builder.AppendLine("<td align=\"center\">" + HtmlText(tool.GetUniqueFieldTypeValue(uniqueFieldType2, t2).ToString()) + "</td>");
                    builder.AppendLine("<td>" + dur1.ToString() + " days</td>");
                    builder.AppendLine("<td>" + dur2.ToString() + " days</td>");
                    builder.AppendLine("<td>" + difference.ToString() + " days</td>");                    
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></p>");
            }
            // Closes the main content and container divs opened before the sidebar and the
            // sections.
            builder.AppendLine("<br/>");
            builder.AppendLine("</div>"); //<!-- end #mainContent -->
            builder.AppendLine("</div>"); //<!-- end #container -->
            builder.AppendLine("</BODY>");
            builder.AppendLine("</HTML>");

            // dump string to disk
            string path = this.appDataFolder + "\\schedulecompare.html";
            // The report always goes to the same file name in the app data folder, so each
            // displayed run overwrites the previous report.
            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    // WriteLine on the builder writes its ToString(); StreamWriter uses UTF-8 by
                    // default, which matches the charset declared in the page's meta tag.
                    writer.WriteLine(builder);
                }
            }
            catch (Exception)// needed to avoid a crash if the file is in use
            {
                MessageBox.Show("Could not write to the Schedule Compare results file.");
                // Returning here leaves the browser on whatever it showed before and leaves Print
                // and Copy in their previous state.
                return;
            }
            // navigate the browser to that file                
            WebBrowserResults.Source = new Uri(path);
            // Print and Copy are enabled only after the browser has been pointed at the new file,
            // because their scripts live in that page.
            buttonPrint.IsEnabled = true;
            buttonCopyToClipboard.IsEnabled = true;
        }

        /// <summary>
        /// Every navigation in the browser passes through here, including the load of the report
        /// file itself; only data: URLs are taken over.
        /// </summary>
        private void WebBrowserResults_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            Uri uri = e.Uri;
            string uriString = uri.OriginalString;

            // Ordinary navigations such as the report file load and in-page anchor links continue
            // unchanged; data: links are cancelled so the browser never tries to render them.
            if (!uriString.StartsWith("data"))
                return;
            else
                e.Cancel = true;
            
            // The prefix data:text/html;charset=utf-8, is 29 characters long, so for
            // data:text/html;charset=utf-8,AddedTasks this leaves AddedTasks.
            string type = uriString.Substring(29);

            // if we have a filter browser launch request, process it
            filter(type);
        }

        /// <summary>
        /// This method will simulate filtering the schedule and producing a unique list
        /// Unmatched tasks will be removed from the list
        /// </summary>
        private void filter(string type)
        {                   
            // The wait cursor covers marking every task in the project, which can take a while on
            // large schedules; it is reset at the end.
            this.Cursor = Cursors.Wait;

            // Collects tasks whose key could not be read or whose mark could not be set, to be
            // listed in a dialog after the loop.
            List<ErrorTasks> errorTasks = new List<ErrorTasks>();
            // Defaults to the second project and its key field; only removed tasks switch to the
            // first project, since those tasks exist only there.
            Microsoft.Office.Interop.MSProject.Project project = project2;
            List<object> tasksToKeep = new List<object>();
            CriteriaFieldType uniqueFieldType = (CriteriaFieldType)comboBoxFile2.SelectedValue;

            // The category name must match one of the names written into the summary links; an
            // unknown name leaves the list empty, so every task ends up unmarked and the filter
            // shows none.
            if (type == "AddedTasks")
            {
                // Added and removed tasks come from dictionaries, so their keys are copied into a
                // list; the other categories are already key lists and are used directly.
                tasksToKeep = tool.AddedTasks.Keys.ToList();
            }
            else if (type == "RemovedTasks")
            {
                project = project1;
                uniqueFieldType = (CriteriaFieldType)comboBoxFile1.SelectedValue;
                tasksToKeep = tool.RemovedTasks.Keys.ToList();
            }
            else if (type == "DidNotFinish") tasksToKeep = tool.DidNotFinishKeys;
            else if (type == "DidNotStart") tasksToKeep = tool.DidNotStartKeys;
            else if (type == "DurationChanged") tasksToKeep = tool.DurationChangedKeys;
            else if (type == "FinishChanged") tasksToKeep = tool.FinishChangedKeys;
            else if (type == "ShouldNotHaveFinished") tasksToKeep = tool.ShouldNotHaveFinishedKeys;
            else if (type == "ShouldNotHaveStarted") tasksToKeep = tool.ShouldNotHaveStartedKeys;
            else if (type == "StartChanged") tasksToKeep = tool.StartChangedKeys;

           // switch to the project
            GALDEVIOInternal.OfficeUtils.ForceProjectToForeground(app.Application);

            // negate all but the unique tasks we want
            PjCalculation calcValue = project.Application.Calculation;
            // The current calculation mode is saved and calculation switched off while marks are
            // set, so changing Marked on each task does not trigger a recalculation; the finally
            // block restores automatic mode only if that was the mode before.
            try
            {
                // The first argument false switches calculation off; every other option is passed
                // as Missing and keeps its current value.
                project.Application.OptionsCalculation(false, missing, missing, missing,
                    missing, missing, missing, missing, missing, missing, missing,
                    missing, missing, missing, missing, missing);

                // Project returns null for blank task rows, so those entries are skipped.
                foreach (MSProject.Task task in project.Tasks)
                {
                    if (task != null)
                    {
                        try
                        {
                            // The key value is read with the same field the tool used for this
                            // schedule; List.Contains compares with Equals, so the boxed value
                            // must match a stored key in type as well as in value.
                            var uniqueValue = tool.GetUniqueFieldTypeValue(uniqueFieldType, task);
                            // mark tasks based on user settings
                            if (tasksToKeep.Contains(uniqueValue))
                                task.Marked = true;
                            else
                                task.Marked = false;
                        }
                        catch (COMException)
                        {
                            // a task that cannot be read or marked is listed for the error form
                            errorTasks.Add(new ErrorTasks(task.UniqueID, task.Project, task.Name));
                        }
                    }
                }
            }
            finally
            {
                // If calculation was manual before, it is left off, matching the user's original
                // setting.
                if (calcValue == MSProject.PjCalculation.pjAutomatic)
                    project.Application.OptionsCalculation(true, missing, missing, missing,
                        missing, missing, missing, missing, missing, missing, missing,
                        missing, missing, missing, missing, missing);
            }

            // display the error tasks form if there are any
            if (errorTasks.Count > 0)
            {
                // The dialog is modal, so the filter is applied only after the user closes it;
                // tasks that failed keep whatever mark they had.
                var errForm = new ErrorMarkingForm(errorTasks);
                errForm.ShowDialog();
            }

            // The filter runs even when some tasks failed, so the view still shows every task that
            // was marked.
            RunMarkedTaskFilter(project);

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Apply the GALDEVIO: Marked tasks for the project
        /// </summary>
        /// <param name="project"></param>
        private void RunMarkedTaskFilter(MSProject.Project project)
        {
            // The same name is used to apply, check for and create the filter, so all three steps
            // refer to one filter.
            string filterName = "GALDEVIO: Marked Tasks";

            // The first attempt can fail, for example when no view is loaded; the fallback below
            // loads the Gantt Chart view and the filter is applied again at the end.
            try
            {
                project.Application.FilterApply(filterName, false, "", "");
            }
            catch (Exception)
            {
                // sometimes this fails so we need to ensure a view is loaded
                try
                {
                    // Failure to load the view is only logged; the existence check and final apply
                    // still run.
                    project.Application.ViewApply("&Gantt Chart", System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                catch (Exception e)
                {
                    log.WriteLogLine(LogType.Error, "Exception in ViewApply");
                    log.WriteLogLine(LogType.Error, e.Message);
                    log.WriteLogLine(LogType.Error, e.StackTrace);
                }
            }

            // Creates a task filter that tests the Marked field with equals against 1, overwriting
            // any filter of that name, hidden from the menu and without summary tasks; the filter
            // is then applied again whether or not the first attempt worked.
            if (!ProjectUtils.FilterExists(project.Application, filterName))
            {
                // if the needed filter does not exist then add it
                project.Application.FilterEdit(filterName, // Name
                                        true,           // TaskFilter
                                        true,           // Create
                                        true,           // OverwriteExisting
                                        false,          // Parent
                                        "",             // NewName
                                        "Marked",       // FieldName
                                        "",             // NewFieldName
                                        "equals",       // Test
                                        1,              // Value
                                        "And",          // Operation
                                        false,          // ShowInMenu
                                        false);         // ShowSummaryTasks
            }
            
            // apply the filter
            project.Application.FilterApply(filterName, false, "", "");            
        }

        /// <summary>
        /// Re-evaluates whether Compare can be enabled after the first file changes.
        /// </summary>
        private void fileHistoryControlFileName1_FileSelectionChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCompareButton();
        }

        /// <summary>
        /// Re-evaluates whether Compare can be enabled after the second file changes.
        /// </summary>
        private void fileHistoryControlFileName2_FileSelectionChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCompareButton();
        }

        /// <summary>
        /// Clearing first and then copying makes the saved history mirror each control's current
        /// list exactly, including removals and order.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Properties.Settings.Default.CompareMRU1.Clear();
            Properties.Settings.Default.CompareMRU2.Clear();

            //save the file history for each page
            foreach (string s in fileHistoryControlFileName1.FileNameHistory)            
                Properties.Settings.Default.CompareMRU1.Add(s);

            foreach (string s in fileHistoryControlFileName2.FileNameHistory)            
                Properties.Settings.Default.CompareMRU2.Add(s);

            // Without Save the rebuilt histories would be lost when the application exits; they
            // are read again in Window_Loaded the next time this window opens.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Calls the copy_to_clipboard function defined in the report's script block; the button is
        /// enabled only after a report page has been loaded.
        /// </summary>
        private void buttonCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserResults.InvokeScript("copy_to_clipboard");    
        }
    }
}
