using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

using MSProject = Microsoft.Office.Interop.MSProject;

using GALDEVIO.Tools.criticalpath;

using GALDEVIOInternal;
using GALDEVIOInternal.Objects;
using pculib;
using System.Windows.Navigation;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using GALDEVIO.Tools.Properties;



namespace GALDEVIO.Tools
{
    /// <summary>
    /// Interaction logic for LongestPath.xaml
    /// </summary>
    public partial class LongestPath : Window
    {
        MSProject.Application app;
        GALDEVIO.Tools.criticalpath.LongestPathSettings settings;

        SPLog log;

        MSProject.Task activeTask;
        private bool haveActiveTask;


        object missing = Type.Missing;


        CriticalPath cp;
        List<List<string>> paths;



        //Calculations need to be done on a seperate thread so
        //that the GUI will remain responsive
        ExtendedBackgroundWorker backgroundWorkerCriticalPathCalculation;

        #region constructors

        public LongestPath(MSProject.Application app, LongestPathSettings settings)
        {
            this.app = app;
            this.settings = settings;

            Owner = System.Windows.Application.Current.MainWindow;
            this.InitializeComponent();
        }

        public LongestPath(LongestPathSettings settings)
        {
            this.app = null;
            this.settings = settings;

            Owner = System.Windows.Application.Current.MainWindow;
            this.InitializeComponent();
        }

        #endregion





        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            log = new SPLog(settings.ApplicationFolder, "cp.log", LogType.Info);
          
            if (app == null)
            {
                pculib.PCUtil pcutil = new PCUtil();
                app = pcutil.LaunchProject();
            }

            buttonPrint.IsEnabled = false;
            buttonCopyToClipboard.IsEnabled = false;

            checkBoxStep3_1.IsChecked = settings.LongestPathUseBaseline;
            checkBoxStep3_2.IsChecked = settings.LongestPathShowOnePath;


            try
            {
                if (settings.LongestPathUseProjectStart)
                {
                    radioButtonListStep1.SelectedIndex = 0;
                }
                else
                {
                    radioButtonListStep1.SelectedIndex = 1;
                    // If the saved date cannot be applied, the current time is used instead.
                    try { dateTimePickerStep1.Value = settings.LongestPathStartDate; }
                    catch (System.Exception ex) { dateTimePickerStep1.Value = System.DateTime.Now; }
                }
            }
            catch (Exception ex)
            {
                radioButtonListStep1.SelectedIndex = 0;
            }

            //Determine End Date
            try
            {
                if (settings.LongestPathUseProjectEnd)
                    radioButtonListStep2.SelectedIndex = 0;
                else
                {
                    radioButtonListStep2.SelectedIndex = 1;
                    try { dateTimePickerStep2.Value = settings.LongestPathEndDate; }
                    catch (System.Exception ex) { dateTimePickerStep2.Value = System.DateTime.Now; }
                }
            }
            catch (Exception ex)
            {
                radioButtonListStep2.SelectedIndex = 0;
            }

            haveActiveTask = false;
            // The selected-task end choice is enabled only when exactly one task is selected, and
            // the first task in that selection is kept.
            if (app.ActiveSelection != null && app.ActiveSelection.Tasks != null && app.ActiveSelection.Tasks.Count == 1)
            {
                haveActiveTask = true;
                foreach (MSProject.Task task in app.ActiveSelection.Tasks)
                {
                    activeTask = task;
                    break;
                }

                //Item 0 is (Project End Date)
                //Item 1 is (Custom End Date)
                //Item 2 is (Selected Task) Finish
                ListBoxItem item = radioButtonListStep2.ItemContainerGenerator.ContainerFromIndex(2) as System.Windows.Controls.ListBoxItem;
                item.IsEnabled = true;
                labelStep2_3.IsEnabled = true;
                labelStep2_Task.IsEnabled = true;
                labelStep2_Task.Content = activeTask.Name;
            }
            else
            {
                ListBoxItem item = radioButtonListStep2.ItemContainerGenerator.ContainerFromIndex(2) as System.Windows.Controls.ListBoxItem;
                item.IsEnabled = false;
                labelStep2_Task.Content = "(no task selected)";
                labelStep2_3.IsEnabled = false;
                labelStep2_Task.IsEnabled = false;
            }

            buttonSelectedTaskHelp.IsEnabled = true;

            //Determine End Date.
            //Item 0 is (Project End Date)
            //Item 1 is (Custom End Date)
            //Item 2 is (Selected Task) Finish
            try
            {
                // This overrides the end choice made above: the selected-task choice wins when it
                // applies, and otherwise the project end date is used, even if a custom end date
                // was saved.
                if (haveActiveTask && settings.LongestPathUseSelectedTask)
                    radioButtonListStep2.SelectedIndex = 2;
                else
                    radioButtonListStep2.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                radioButtonListStep2.SelectedIndex = 0;
            }


            // The MRU setting is null until it is first saved, so it is created empty here.
            if (Properties.Settings.Default.LongestPathMRU == null)
                Properties.Settings.Default.LongestPathMRU = new StringCollection();
            fileHistoryControl.FileNameHistory = new ObservableCollection<string>(Properties.Settings.Default.LongestPathMRU.ToList<string>().ToObservableCollection());


            //Find the active mpp file.
            if (app.ActiveProject != null && app.ActiveProject.Name != "Project1")
            {
                fileHistoryControl.SelectedFile = app.ActiveProject.FullName;
            }


            Activate();
        }



        private void buttonCalculate_Click(object sender, RoutedEventArgs e)
        {
            animatedProgressBar1.Value = 0;
            animatedProgressBar1.State = OperationState.Normal;

            calculate(false);
        }

        private void buttonCalculate_ClickCancel(object sender, RoutedEventArgs e)
        {
            if (backgroundWorkerCriticalPathCalculation.IsBusy)
            {
                if (!backgroundWorkerCriticalPathCalculation.CancellationPending)
                {
                    Globals.Log.WriteLogLine(LogType.Info, "Cancel clicked during LongestPath calculation");

                    // The worker stops at once rather than waiting for DoWork to check for
                    // cancellation.
                    backgroundWorkerCriticalPathCalculation.StopImmediately();
                }
            }
        }



        /// <summary>
        /// Run the critical path analysis
        /// </summary>
        /// <param name="fromProjectToolbar"></param>
        public void calculate(bool fromProjectToolbar)
        {
            //Try to open the project that the user selected in the
            //mpp file history box.  This is just to make sure that
            //the correct project window is active before doing the
            //calculations.
            string strStatus = ProjectUtils.TryOpenFile(app, fileHistoryControl.SelectedFile, false);

            //If there is a problem, give up.
            if (!String.IsNullOrEmpty(strStatus))
            {
                MessageBox.Show("Unable to open file: " + fileHistoryControl.SelectedFile + ". " + strStatus);
                return;
            }


            // All tasks are selected and shown so that no filter or hidden outline limits what the
            // worker traces.
            app.SelectAll();
            ProjectUtils.TryShowAllTasks(app);


            //Setup the thread that will be used to do the calcuations
            backgroundWorkerCriticalPathCalculation = new ExtendedBackgroundWorker();
            backgroundWorkerCriticalPathCalculation.WorkerReportsProgress = true;
            backgroundWorkerCriticalPathCalculation.WorkerSupportsCancellation = true;
            backgroundWorkerCriticalPathCalculation.DoWork += new DoWorkEventHandler(backgroundWorkerCriticalPathCalculation_DoWork);
            backgroundWorkerCriticalPathCalculation.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerCriticalPathCalculation_RunWorkerCompleted);
            backgroundWorkerCriticalPathCalculation.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerCriticalPathCalculation_ProgressChanged);



            Globals.Log.WriteLogLine(LogType.Info, "Initializing Worker threads");

            // From the toolbar the selected task is chosen before the settings below are taken
            // from the controls, so the worker traces to that task.
            if (fromProjectToolbar)
            {
                if (haveActiveTask)
                {
                    radioButtonListStep2.SelectedIndex = 2;
                }
            }

            settings.LongestPathUseBaseline = checkBoxStep3_1.IsChecked!=null && checkBoxStep3_1.IsChecked.Value;

            settings.LongestPathShowOnePath = checkBoxStep3_2.IsChecked != null && checkBoxStep3_2.IsChecked.Value;

         
            // A cleared picker falls back to the current time.
            settings.LongestPathStartDate = dateTimePickerStep1.Value == null ? System.DateTime.Now : dateTimePickerStep1.Value.Value;
            
            settings.LongestPathEndDate = dateTimePickerStep2.Value == null ? System.DateTime.Now : dateTimePickerStep2.Value.Value;

            settings.LongestPathUseProjectStart = (radioButtonListStep1.SelectedIndex == 0);
            settings.LongestPathUseProjectEnd = (radioButtonListStep2.SelectedIndex == 0);
            settings.LongestPathUseSelectedTask = (radioButtonListStep2.SelectedIndex == 2);



            //Show some progress
            animatedProgressBar1.Value = 5;
            textBoxProgress.AppendText(System.DateTime.Now + "\r\n");
            textBoxProgress.AppendText("Calculating . . .\r\n");
            textBoxProgress.ScrollToEnd();

            //Change the calculate button to a cancel button.
            buttonCalculate.Click -= new RoutedEventHandler(buttonCalculate_Click);
            buttonCalculate.Click += new RoutedEventHandler(buttonCalculate_ClickCancel);
            buttonCalculate.Content = "Cancel";

            backgroundWorkerCriticalPathCalculation.RunWorkerAsync(new LPSettings()
            {
                ApplicationFolder = settings.ApplicationFolder,
                Settings = settings,
                UseSettingsEndDate = radioButtonListStep2.SelectedIndex == 1
            });
        }

        void backgroundWorkerCriticalPathCalculation_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Once a cancel is pending, progress reports are dropped so the bar and log stop
            // changing.
            if (!backgroundWorkerCriticalPathCalculation.CancellationPending)
            {
                //There is an initial setup section and a final teardown section
                //at the beginning and ending of the calculation process.
                //The calculation section runs against the progress bar percentage
                //starting from 15 percent and spans 80 percent.
                double dCalculationMaximumSize = 80;

                int iTotalProcessCount = cp.TotalProcessCount;

                // The calculation band is 80 points wide, starting at 15 percent. For example,
                // with 200 processes the factor is 0.4, and a reported count of 150 gives 15 +
                // (200 - 150) * 0.4 = 35.
                double dConversionFactore =  dCalculationMaximumSize/ iTotalProcessCount;
                dConversionFactore = System.Math.Round(dConversionFactore, 2);

                int iProgressCount = e.ProgressPercentage;


                // The shown value comes from the gap between the total and the reported count.
                double dTracedCount = (iTotalProcessCount - iProgressCount);
                double dTracedProgress = dTracedCount * dConversionFactore;
                double dProgressValue = 15 + dTracedProgress;

                animatedProgressBar1.Value = dProgressValue;
                textBoxProgress.AppendText(e.UserState.ToString() + "\r\n");
                textBoxProgress.ScrollToEnd();
            }
        }

        void backgroundWorkerCriticalPathCalculation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Results are shown only when the run did not fail and was neither cancelled nor had a
            // cancel pending.
            if (e.Error == null && !e.Cancelled && !backgroundWorkerCriticalPathCalculation.CancellationPending)
            {
                animatedProgressBar1.Value = 100;

                // display results
                int totalFinishNodes = Convert.ToInt32(e.Result);
                long totalPaths = cp.TotalPaths;
                string strPaths = "";
                // Only a count of exactly 1 uses the singular "path".
                if (totalPaths != 1)
                    strPaths = "s";

                textBoxProgress.AppendText("Found " + String.Format("{0:#,#}", totalPaths) + " path" + strPaths + ".\r\n");
                textBoxProgress.ScrollToEnd();



                //Only bring up the web browser for correctly displaying the results if the number of paths is
                //less than 1000.  Lower than this there really won't be a performance hit.  Higher and it is
                //very noticable. 
                if (totalPaths < 1000)
                {
                    // The paths are copied only here, so filter and buildReport see the paths of
                    // the last run that was shown.
                    this.paths = cp.CriticalPaths;
                    string reportFile = buildReport(settings.LongestPathShowOnePath);
                    // If writeFile failed it showed why and returned an empty string, so the
                    // browser keeps its page.
                    if (reportFile.Length > 0)
                        WebBrowserResults.Source = new Uri(reportFile);

                    //Make the print and copy to clipboard buttons active.
                    buttonPrint.IsEnabled = true;
                    buttonCopyToClipboard.IsEnabled = true;



                    //Finished Processing
                    textBoxProgress.AppendText(System.DateTime.Now + "\r\n");
                    textBoxProgress.ScrollToEnd();

                }
                else
                {
                    //To many paths
                    textBoxProgress.AppendText(System.DateTime.Now + "\r\n");
                    textBoxProgress.ScrollToEnd();

                    String was_were = "were";
                    if (totalPaths == 1)
                        was_were = "was";

                    String strMessage =
                        "There " + was_were + " " + String.Format("{0:#,#}", totalPaths) + " path" + strPaths + " that were tied for the longest path.\r\n";
                    strMessage += "Please recalculate with the \"Show One Path Only\" option checked.";

                    MessageBox.Show(strMessage);
                }
            }
            else
            {
                textBoxProgress.AppendText((e.Error != null ? e.Error.Message : "Cancelled") + "\r\n");
                textBoxProgress.ScrollToEnd();

                animatedProgressBar1.Value = 0;
            }


            //Change the button back to calculate
            buttonCalculate.Content = "Calculate";
            // The Calculate handler is attached again and the Cancel handler removed, putting back
            // the state from before calculate ran.
            buttonCalculate.Click += new RoutedEventHandler(buttonCalculate_Click);
            buttonCalculate.Click -= new RoutedEventHandler(buttonCalculate_ClickCancel);
        }

        void backgroundWorkerCriticalPathCalculation_DoWork(object sender, DoWorkEventArgs e)
        {
            LPSettings lpSettings = e.Argument as LPSettings;

            //Since we are using a separate thread there is no guarentee that the
            //MsProject application used in the main thread is the active application
            //in this thread; so, we will get a handle to the running one.
            app = new pculib.PCUtil().LaunchProject();
            
            cp = new CriticalPath(app.ActiveProject, lpSettings.ApplicationFolder, backgroundWorkerCriticalPathCalculation);

            DateTime startTime;

            DateTime endTime;


            if (lpSettings.Settings.LongestPathUseProjectStart)
                startTime = Convert.ToDateTime(app.ActiveProject.Start);
            else
                startTime=lpSettings.Settings.LongestPathStartDate;

            // The end date comes from one of three sources: the project finish, the custom date,
            // or the selected task's finish. The last case needs activeTask, which is set only
            // when exactly one task was selected at load.
            if (lpSettings.Settings.LongestPathUseProjectEnd)
                endTime = (DateTime)app.ActiveProject.Finish;
            else if (lpSettings.UseSettingsEndDate)
                endTime = lpSettings.Settings.LongestPathEndDate;
            else
                endTime = (DateTime)activeTask.Finish;

            // When the selected-task option is on, the trace runs to the task itself and endTime
            // is not used.
            if (settings.LongestPathUseSelectedTask)
                e.Result = cp.calculatePath(startTime, activeTask);
            else
                e.Result = cp.calculatePath(startTime, endTime);
        }





        #region Calculate To Task

        /// <summary>
        /// Run the longest path analysis from the project toolbar, tracing to the selected task.
        /// </summary>
        public void calculateToTask()
        {
            calculate(true);
        }

        #endregion

        #region build report

        /// <summary>
        /// Build the HTML that represents a trace report.  Write the generated HTML to
        /// a file.  This file will be displayed in a web browser control.
        /// </summary>
        /// <param name="showOnePath">True to show only the first path found.</param>
        /// <returns>The name of the file containing the report.</returns>
        string buildReport(bool showOnePath)
        {
            StringBuilder sb = new StringBuilder();

            //Build the datetime timestamp
            string dateTime = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();






            sb.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            sb.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
            sb.AppendLine("<title>Belrovel Project Analyzer - Trace Tool</title>");

            sb.AppendLine("<script type=\"text/javascript\"> ");
            sb.AppendLine("function printPage() { window.print(); } ");

            sb.AppendLine("function copy_to_clipboard() ");
            sb.AppendLine("{ ");
            sb.AppendLine("document.execCommand(\"SelectAll\") ");
            sb.AppendLine("document.execCommand(\"Copy\") ");
            sb.AppendLine("document.execCommand(\"Unselect\") ");
            sb.AppendLine("} ");

            sb.AppendLine("</script> ");

            sb.AppendLine("<style type=\"text/css\"> ");
            sb.AppendLine("<!-- ");
            sb.AppendLine("body  {font: 80% Verdana, Arial, Helvetica, sans-serif; background: white; margin: 0; padding: 0; text-align: center; color: #000000;}");
            sb.AppendLine(".twoColElsLtHdr #container { width: 51em; background: #FFFFFF; margin: 0 auto; border: 1px solid #000000; text-align: left;} ");
            sb.AppendLine(
                ".twoColElsLtHdr #header { background: #DDDDDD; padding: 0 10px; } ");
            sb.AppendLine(
                ".twoColElsLtHdr #header h1 { margin: 0; padding: 10px 0; }");
            sb.AppendLine(
                ".twoColElsLtHdr #mainContent {margin: 0 1em 0 1em; } ");
            sb.AppendLine("--> ");
            sb.AppendLine("</style>");


            // This mark makes the local file load under the internet zone, so the browser control
            // shows its scripts without a blocked-content prompt.
            sb.AppendLine("<!-- saved from url=(0014)about:internet -->");
            sb.AppendLine("</head>");

            sb.AppendLine("<body class=\"twoColElsLtHdr\">");
            sb.AppendLine("<div id=\"container\">");
            sb.AppendLine(" <div id=\"header\"><h1>Trace Tool</h1></div>");
            sb.AppendLine("<div id=\"mainContent\">");

            sb.AppendLine("<h2>Results</h2>");
            // Project and task names are HTML-encoded so that their text cannot break the report
            // markup.
            sb.AppendLine("<p>Date: <strong>" + dateTime + "</strong><br />" + "Project File: <strong>" + System.Net.WebUtility.HtmlEncode(Convert.ToString(app.ActiveProject.Name)) + "</strong></p>");
            sb.AppendLine("<p>Paths Found: <strong>" + paths.Count + "</strong>");

            float dbLongestPathDays = cp.LongestPathLengthInDays;

            sb.AppendLine("<br />Duration of Longest Path: <strong>" + dbLongestPathDays.ToString("f2") + "</strong>");
            if (showOnePath == true)
                sb.AppendLine("<p>(Only showing first path)");
            sb.AppendLine("</p>");



            int pathCounter = 1;

            foreach (List<string> path_uids in paths)
            {
                #region build a report for each path

                //Get the Microsoft Project tasks that are in this path.
                List<MSProject.Task> tasksInPath = cp.taskListFromPath(path_uids);
                string strS="";
                if (tasksInPath.Count != 1)
                    strS = "s";


                if (tasksInPath.Count > 0)
                {
                    //The paths will have hyperlink anchors for the correct value
                    sb.AppendLine("<p><strong>Path #" + pathCounter + ":</strong>  " +
                        "<a href=\"data:text/html;charset=utf-8," + pathCounter + "\">" + tasksInPath.Count + " task" + strS + "</a></p>");
                }
                else
                {
                    sb.AppendLine("<p><strong>Path #" + pathCounter + ":</strong>  " +
                        tasksInPath.Count + " task" + strS + "</p>");
                }

                sb.AppendLine("<table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                sb.AppendLine("<tr>");
                sb.AppendLine("<td><strong>Project</strong></td>");
                sb.AppendLine("<td><strong>ID</strong></td>");
                sb.AppendLine("<td><strong>UID</strong></td>");
                sb.AppendLine("<td><strong>Name</strong></td>");
                sb.AppendLine("</tr>");

                foreach (MSProject.Task task in tasksInPath)
                {
                    sb.AppendLine("<tr>");
                    sb.AppendLine("<td>" + System.Net.WebUtility.HtmlEncode(Convert.ToString(task.Project)) + "</td>");
                    sb.AppendLine("<td>" + task.ID + "</td>");
                    sb.AppendLine("<td>" + task.UniqueID + "</td>");
                    sb.AppendLine("<td>" + System.Net.WebUtility.HtmlEncode(Convert.ToString(task.Name)) + "</td>");
                    sb.AppendLine("</tr>");
                }
                sb.AppendLine("</table>");


                // With the one-path option, only the first path goes into the report.
                if (showOnePath == true)
                    break;




                pathCounter++;
                #endregion
            }

            sb.AppendLine("<br/>");

            sb.AppendLine("</div>");
            sb.AppendLine("</div>");

            sb.AppendLine("</BODY>");
            sb.AppendLine("</HTML>");


            return writeFile(sb.ToString(), settings.ApplicationFolder, settings.ApplicationTitle);
        }

        /// <summary>
        /// Write the HTML generated by buildReport to a file.
        /// </summary>
        /// <param name="html"></param>
        /// <param name="dataFolder">The location to save longestpath.html.</param>
        /// <param name="appTitle">The caption used for error messages.</param>
        /// <returns></returns>
        static string writeFile(string html, string dataFolder, string appTitle)
        {
            string fileName = dataFolder + @"\longestpath.html";
            System.IO.StreamWriter sw;
            try
            {
                // Any earlier report in the folder is overwritten, because the file name is always
                // longestpath.html.
                sw = new System.IO.StreamWriter(fileName);
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("Could not create or open the trace results file.", appTitle);
                return "";
            }

            try
            {
                //Write The HTML to The File
                sw.WriteLine(html);
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("Could not write to the trace results file.", appTitle);
                return "";
            }
            finally
            {
                // The writer is closed on both success and failure, and on failure an empty name
                // is returned.
                sw.Close();
            }

            return fileName;
        }
        #endregion

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = Win32Helper.GetLocalPath("help\\tools\\longestpath\\default.htm");

                System.Windows.Forms.Help.ShowHelp(null, path);
            }
            catch (System.Exception ex)
            {
                log.WriteLogLine(GALDEVIOInternal.LogType.Error, "Exception in ButtonHelp_Click");
                log.WriteLogLine(GALDEVIOInternal.LogType.Error, ex.Message);
                log.WriteLogLine(GALDEVIOInternal.LogType.Error, ex.StackTrace);
            }
        }






        #region Print and Copy To Clipboard

        /// <summary>
        /// This is the filter event that is fired when a user clicks on one of the "tasks"
        /// hyperlinks in the displayed results.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowserResults_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            Uri uri = e.Uri;
            string navString = uri.OriginalString;

            //Only allow navigation to the generated report and to the hyperlinks we generated.
            //Everything else is cancelled.
            if (!navString.StartsWith("data") && !navString.EndsWith(".html"))
            {
                e.Cancel = true;
            }

            // The .html report itself loads normally, and only data links go on to filtering.
            if (!navString.StartsWith("data"))
                return;


            //Strip out the "data:text/html;charset=utf-8," part of the returned link.
            //This will just leave us with an integer that is the number of the link.
            String sub = navString.Substring(29);
            int pathNum = Int32.Parse(sub);

            // Path numbers start at 1, and filter maps them back to the list with pathNum - 1.
            filter(pathNum);
            // Cancelling keeps the report on screen, because the data link is only a way to carry
            // the path number.
            e.Cancel = true;
        }


        /// <summary>
        /// Filter using the marked field, finding all of the tasks in the path.
        /// </summary>
        /// <param name="pathNum"></param>
        private void filter(int pathNum)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;

            //Keep track of tasks that could not be filtered
            List<ErrorTasks> list = new List<ErrorTasks>();

            MSProject.PjCalculation calc = app.Calculation;
            try
            {
                //Calculation Off
                app.OptionsCalculation(false, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);

                //Clear any previous marks because we are using those marks for filtering
                foreach (MSProject.Task task in app.ActiveProject.Tasks)
                {
                    // Subproject rows are skipped, and failures to clear a mark are ignored.
                    if (task != null && task.Subproject.Length <= 0)
                    {
                        try
                        {
                            task.Marked = false;
                        }
                        catch (Exception) { }
                    }
                }


                //Mark the tasks that are in that particular path
                List<string> task_uids = paths[pathNum - 1];
                List<MSProject.Task> tasksInPath = cp.taskListFromPath(task_uids);
                foreach (MSProject.Task task in tasksInPath)
                {
                    if (task != null && task.Subproject.Length <= 0)
                    {
                        try
                        {
                            task.Marked = true;
                        }
                        catch (System.Runtime.InteropServices.COMException ex)
                        {
                            //We cannot mark an external task.
                            list.Add(new ErrorTasks(task.UniqueID, task.Project, task.Name));
                        }
                    }
                }

                //Force the application back to the front.  (If we do not do this, every time
                //one clicks on on a link, the project application window will be raised to the front)
                OfficeUtils.ForceProjectToForeground(app);
            }
            finally
            {
                //Calculation On
                if (calc == MSProject.PjCalculation.pjAutomatic)
                    app.OptionsCalculation(true, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
            }


            if (list.Count > 0)
            {
                ErrorMarkingForm form = new ErrorMarkingForm(list);
                form.ShowDialog();
            }

            RunMarkedTaskFilter();


            //Reset the cursor
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void RunMarkedTaskFilter()
        {
            string strFilterName = "GALDEVIO: Marked Tasks";
            // The filter is applied once before checking that it exists; any error from that first
            // attempt is ignored.
            try
            {
                app.FilterApply(strFilterName, false, "", "");
            }
            catch (Exception ex)
            {

            }


            if (!ProjectUtils.FilterExists(app, strFilterName))
            {
                // If the filter is missing, it is created to show tasks whose Marked field equals
                // 1, and then applied.
                app.FilterEdit(strFilterName, true, true, true, false, "", "Marked", "", "equals", 1, "And",
                    false, false);
            }

            //Apply filter
            //the false means to show related summary tasks as well
            app.FilterApply(strFilterName, false, "", "");
        }


        /// <summary>
        /// Print the results displayed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {
            // This calls printPage, which buildReport writes into the page's script.
            WebBrowserResults.InvokeScript("printPage", new object[] { });
        }

        /// <summary>
        /// Copy the results displayed to the clipboard.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // This calls copy_to_clipboard, which buildReport defines as select all, copy, then
            // unselect.
            WebBrowserResults.InvokeScript("copy_to_clipboard", new object[] { });
        }



        #endregion

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Save the files list
            var existingFiles = Settings.Default.LongestPathMRU;

            // The saved list is replaced with the control's history in its current order.
            existingFiles.Clear();
            foreach (var file in fileHistoryControl.FileNameHistory)
            {
                existingFiles.Add(file);
            }
            Settings.Default.Save();
        }


        private void fileHistoryControl_FileSelectionChanged(object sender, RoutedEventArgs e)
        {
            buttonCalculate.IsEnabled = false;
            // Calculate stays disabled unless a file is selected and that file exists on disk.
            if (!String.IsNullOrEmpty(fileHistoryControl.SelectedFile))
            {
                //The file must exist
                buttonCalculate.IsEnabled = File.Exists(fileHistoryControl.SelectedFile);
            }
        }

        private void buttonSelectedTaskHelp_Click(object sender, RoutedEventArgs e)
        {
            //Position the Help Popup Control Relative to the Container
            popupSelectedTaskHelp.Placement = PlacementMode.Relative;

            popupSelectedTaskHelp.PlacementTarget = buttonSelectedTaskHelp;

            popupSelectedTaskHelp.IsOpen = true;
            // With StaysOpen off, clicking outside the popup closes it.
            popupSelectedTaskHelp.StaysOpen = false;
        }

        private void buttonWhatHelpClose_Click(object sender, RoutedEventArgs e)
        {
            popupSelectedTaskHelp.IsOpen = false;
        }
    }
}
