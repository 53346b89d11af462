/*
 * Collects the user's LOE and planning-period choices on the UI thread, opens the chosen schedule,
 * and passes a DCMASettings object to a DCMATool that runs on a background worker. While the
 * worker runs, the Analyze button is rewired to act as Cancel, and progress reports move the
 * progress bar. When the worker finishes, the window reads the tool's scores and task
 * dictionaries, writes an HTML report to the app data folder and shows it in the embedded browser.
 * The dcmaTool field is the shared state: the worker sets it, then the report builder and the
 * browser's navigation handler read it. Print and copy call script functions inside that page, so
 * they only work once a report is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using MSP = Microsoft.Office.Interop.MSProject;

using GALDEVIOInternal;
using GALDEVIO.Tools.dcma;
using GALDEVIO.Tools.Controls;

namespace GALDEVIO.Tools {
  /// <summary>
  /// Interaction logic for DCMA14ptAssessment.xaml
  /// </summary>
  public partial class DCMA14ptAssessment : Window {

    /// <summary>
    /// Created in Window_Loaded rather than in a constructor, so it is null until the window has
    /// loaded. It is passed to every DCMATool and used for help-file errors.
    /// </summary>
    private SPLog log;
    /// <summary>
    /// Replaced inside the worker once a run's calculation has ended, then read on the UI thread by
    /// DisplayResults and WebBrowserResults_Navigating. Both rely on the last completed run having
    /// set it.
    /// </summary>
    private DCMATool dcmaTool;
    /// <summary>
    /// Instance used only for GetFilterList; the flag and text field lists come from static
    /// ProjectUtils methods.
    /// </summary>
    private ProjectUtils projectUtils = new ProjectUtils();

    /// <summary>
    /// Holds the log file, is passed to the tool as its application folder, and is where the HTML
    /// report is written.
    /// </summary>
    private string appDataFolder;
    private string appName;

    /// <summary>
    /// Either supplied by the caller or launched in Window_Loaded when the constructor left it
    /// null. Every later use of ActiveProject depends on this being set.
    /// </summary>
    private MSP._MSProject app = null;
    /// <summary>
    /// A new worker is created for each Analyze click. The cancel handler and ProgressChanged read
    /// this field, so it always refers to the current run.
    /// </summary>
    private ExtendedBackgroundWorker backgroundWorker;

    /// <summary>
    /// Uses an already running Project instance. The owner is set to the application's main window
    /// so that WindowStartupLocation CenterOwner centres the dialog over it.
    /// </summary>
    public DCMA14ptAssessment(MSP._MSProject app, string appDataFolder, string appName) {
      this.app = app;
      this.appDataFolder = appDataFolder;
      this.appName = appName;
      Owner = System.Windows.Application.Current.MainWindow;
      InitializeComponent();
    }

    /// <summary>
    /// Leaves app null so that Window_Loaded starts its own Project instance through PCUtil.
    /// </summary>
    public DCMA14ptAssessment(string appDataFolder, string appName) {
      app = null;
      this.appDataFolder = appDataFolder;
      this.appName = appName;
      Owner = System.Windows.Application.Current.MainWindow;
      InitializeComponent();
    }

    /// <summary>
    /// Setup waits for Loaded because the log, the Project instance and the combo box sources all
    /// need to exist before the user can press Analyze.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e) {
      log = new SPLog(appDataFolder, "dcma14pt.log", LogType.Info);

      // Only the two-argument constructor reaches here with a null app. After this block app is
      // assumed non-null, because ActiveProject is read unconditionally below.
      if (app == null) {
        pculib.PCUtil utilobj = new pculib.PCUtil();
        app = utilobj.LaunchProject();
      }

      // Print and copy stay disabled until DisplayResults has loaded a page that defines the
      // script functions they call.
      buttonPrint.IsEnabled = false;
      buttonCopyToClipboard.IsEnabled = false;
      
      // The three LOE combo boxes are filled up front. The Checked handlers later select their
      // first item when the matching option is chosen.
      comboBoxLOEFlagField.ItemsSource = ProjectUtils.GetUserDefinableFlagFields();
      comboBoxLOETextFieldName.ItemsSource = ProjectUtils.GetUserDefinableStringFields();
      comboBoxLOEFilterName.ItemsSource = projectUtils.GetFilterList();
      // Setting IsChecked in code raises Checked but not Click, so UpdateControls is not called
      // here. The combo boxes stay disabled because the XAML starts them that way.
      radioButtonLOENotIdentified.IsChecked = true;

      // The settings collection can be null when nothing has been saved yet. It is created here so
      // that ToList and the Clear in Window_Closing never meet a null.
      if (Properties.Settings.Default.DCMAMRU == null) Properties.Settings.Default.DCMAMRU = new System.Collections.Specialized.StringCollection();
      fileHistoryControl.FileNameHistory = new ObservableCollection<string>(Properties.Settings.Default.DCMAMRU.ToList<string>().ToObservableCollection());
      // Preselects the project that is already open, skipping one still named Project1, so the
      // user can analyse it without browsing for it.
      if (app.ActiveProject != null && app.ActiveProject.Name != "Project1") {
        fileHistoryControl.SelectedFile = app.ActiveProject.FullName;
      }

      // Brings the dialog to the front, which matters when launching Project above may have taken
      // focus.
      Activate();
    }

    /// <summary>
    /// Enables only the combo box that belongs to the checked LOE option and disables the other
    /// two. With "not identified" checked, all three are disabled. Each branch returns early, and
    /// because the options share one group only one branch can match.
    /// </summary>
    private void UpdateControls() {
      if (radioButtonLOENotIdentified.IsChecked == true) {
        comboBoxLOEFlagField.IsEnabled = false;
        comboBoxLOETextFieldName.IsEnabled = false;
        comboBoxLOEFilterName.IsEnabled = false;
        return;
      }

      if (radioButtonLOECustomFlag.IsChecked == true) {
        comboBoxLOEFlagField.IsEnabled = true;
        comboBoxLOETextFieldName.IsEnabled = false;
        comboBoxLOEFilterName.IsEnabled = false;
        return;
      }

      if (radioButtonLOECustomTextField.IsChecked == true) {
        comboBoxLOEFlagField.IsEnabled = false;
        comboBoxLOETextFieldName.IsEnabled = true;
        comboBoxLOEFilterName.IsEnabled = false;
        return;
      }

      if (radioButtonLOEFilter.IsChecked == true) {
        comboBoxLOEFlagField.IsEnabled = false;
        comboBoxLOETextFieldName.IsEnabled = false;
        comboBoxLOEFilterName.IsEnabled = true;
        return;
      }

    }
    
    /// <summary>
    /// Opens the file, switches the button into Cancel mode, then copies every control value into
    /// DCMASettings before starting the worker. DoWork runs off the UI thread and must not touch
    /// WPF controls, so everything it needs travels in that object.
    /// </summary>
    private void buttonAnalyze_Click(object sender, RoutedEventArgs e) {
      // TryOpenFile returns an empty string on success and an error text otherwise. On failure the
      // method stops here, before the button is rewired, so the window stays in its idle state.
      string results = ProjectUtils.TryOpenFile(app, fileHistoryControl.SelectedFile, false);
      if (!string.IsNullOrEmpty(results)) {
        MessageBox.Show("Unable to open file: " + fileHistoryControl.SelectedFile + ". " + results);
        return;
      }

      // Reset to 0 for the new run. ProgressChanged ignores 0, so the bar only moves once the tool
      // reports real progress.
      animatedProgressBar1.IsEnabled = true;
      animatedProgressBar1.Value = 0;

      // Removing the handler works even with a new delegate instance, because delegates with the
      // same target and method compare equal. This swap is undone in
      // backgroundWorker_RunWorkerCompleted, so each click goes to exactly one of the two
      // handlers.
      buttonAnalyze.Click -= new System.Windows.RoutedEventHandler(buttonAnalyze_Click);
      buttonAnalyze.Click += new System.Windows.RoutedEventHandler(buttonAnalyzeCancel_Click);
      buttonAnalyze.Content = "Cancel";

      MappingRelationship relMapping = GetRelationshipMapping();

      // The text value is always read, even when text matching is not chosen. The tool gets it
      // together with LOEMappingRelationship and can tell from the mapping whether it applies.
      string LOEFieldValue = textBoxLOETextFieldValue.Text;
      string LOEFieldName = "";
      string LOEFilterName = "";
      // The filter name is taken whenever something is selected, whatever option is checked, and
      // stays empty when nothing is selected.
      if (comboBoxLOEFilterName.SelectedItem != null) LOEFilterName = comboBoxLOEFilterName.SelectedItem.ToString();

      // LOEFieldName holds either the text field or the flag field name, depending on the checked
      // option. The Checked handlers select index 0 so that SelectedItem is set when the list has
      // entries.
      if (radioButtonLOECustomTextField.IsChecked == true) LOEFieldName = comboBoxLOETextFieldName.SelectedItem.ToString();
      if (radioButtonLOECustomFlag.IsChecked == true) LOEFieldName = comboBoxLOEFlagField.SelectedItem.ToString();

      // The defaults mean no planning period and no end bound, with DateTime.MaxValue standing for
      // open-ended. The six-month option changes only the period kind, not the date.
      DetailPlanningPeriod DPP = DetailPlanningPeriod.NoPlanningPeriod;
      DateTime endDate = DateTime.MaxValue;

      if (radioButtonDDP.IsChecked == true) {
        DPP = DetailPlanningPeriod.SixMonthsFromStatus;
      }

      // For a custom range the picker's date is used. If the picker is empty, the end stays at
      // DateTime.MaxValue. radioButtonDateRange_Checked normally fills the picker with today's
      // date first.
      if (radioButtonDateRange.IsChecked == true) {
        DPP = DetailPlanningPeriod.CustomDateRange;
        endDate = dateTimePickerDPPTo.Value.HasValue ? dateTimePickerDPPTo.Value.Value : DateTime.MaxValue;
      }

      // Progress reporting and cancellation are both enabled because the ProgressChanged handler
      // and the Cancel button rely on them.
      backgroundWorker = new ExtendedBackgroundWorker();
      backgroundWorker.WorkerReportsProgress = true;
      backgroundWorker.WorkerSupportsCancellation = true;

      backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
      backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
      backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);

      // The settings are built after the worker is created but before RunWorkerAsync. Once the
      // worker starts, this object is the only input DoWork receives, through e.Argument.
      DCMASettings dcmaSettings = new DCMASettings();
      dcmaSettings.ProjectFileName = fileHistoryControl.SelectedFile;
      dcmaSettings.ApplicationFolder = appDataFolder;
      dcmaSettings.LOEMappingRelationship = relMapping;
      dcmaSettings.LOEFieldName = LOEFieldName;
      dcmaSettings.LOEFieldValue = LOEFieldValue;
      dcmaSettings.LOEFilterName = LOEFilterName;
      dcmaSettings.PlanningPeriod = DPP;
      dcmaSettings.DetailPeriodEndDate = endDate;

      backgroundWorker.RunWorkerAsync(dcmaSettings);

    }

    /// <summary>
    /// Turns the checked LOE option into a MappingRelationship. Since the options share one group,
    /// at most one assignment applies. If none is checked, the result is NotMapped.
    /// </summary>
    private MappingRelationship GetRelationshipMapping() {
      MappingRelationship mapping = MappingRelationship.NotMapped;
      if (radioButtonLOENotIdentified.IsChecked == true) mapping = MappingRelationship.NotMapped;
      if (radioButtonLOEFilter.IsChecked == true) mapping = MappingRelationship.TaskInFilter;
      if (radioButtonLOECustomFlag.IsChecked == true) mapping = MappingRelationship.FlagFieldTrue;
      if (radioButtonLOECustomTextField.IsChecked == true) mapping = MappingRelationship.TextFieldTrue;
      return mapping;
    }

    /// <summary>
    /// Attached to the Analyze button only while a run is in progress. The checks make repeat
    /// clicks do nothing once a stop has been requested or the worker has finished.
    /// </summary>
    private void buttonAnalyzeCancel_Click(object sender, RoutedEventArgs e) {
      if (backgroundWorker.IsBusy && !backgroundWorker.CancellationPending) {
        Globals.Log.WriteLogLine(LogType.Info, "Cancel clicked during DCMA 14 Pt Analysis");
        backgroundWorker.StopImmediately();
      }
    }

    /// <summary>
    /// Runs on the UI thread. Updates are dropped after cancellation is requested and when the
    /// percentage is 0, so a cancelled run does not keep moving the bar.
    /// </summary>
    private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
      if (!backgroundWorker.CancellationPending && e.ProgressPercentage > 0) {
        animatedProgressBar1.Value = e.ProgressPercentage;
      }
    }

    /// <summary>
    /// Runs on the UI thread when the worker ends for any reason. It shows the report only for runs
    /// that were not cancelled, then always puts the button and progress bar back to idle.
    /// </summary>
    private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
      // e.Result is read only here, because a BackgroundWorker throws when Result is read after a
      // cancelled or failed run. Convert.ToBoolean turns the boxed return value of calculate into
      // the haveData flag.
      if (e.Error != null) {
        MessageBox.Show("The DCMA 14 Point Assessment could not be completed. " + e.Error.Message);
      } else if (!e.Cancelled) {
        bool haveData = Convert.ToBoolean(e.Result);
        DisplayResults(haveData);
      }
      // The reverse of the swap in buttonAnalyze_Click, so the next click starts a new analysis.
      buttonAnalyze.Click += new System.Windows.RoutedEventHandler(buttonAnalyze_Click);
      buttonAnalyze.Click -= new System.Windows.RoutedEventHandler(buttonAnalyzeCancel_Click);
      buttonAnalyze.Content = "Analyze";

      // Set to 100 whether the run finished or was cancelled, then disabled until the next run.
      animatedProgressBar1.Value = 100;
      animatedProgressBar1.IsEnabled = false;
    }

    /// <summary>
    /// Runs on a worker thread. It builds a new DCMATool from the settings, the log and the worker,
    /// and calculate's return value becomes the result checked in RunWorkerCompleted.
    /// </summary>
    private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
      DCMASettings dcmaSettings = e.Argument as DCMASettings;
      // The field takes the new tool only once it is filled, so the shown report's links keep
      // reading the previous run meanwhile.
      DCMATool tool = new DCMATool(null, dcmaSettings, log, backgroundWorker);
      e.Result = tool.calculate();
      dcmaTool = tool;
    }

    /// <summary>
    /// Builds the whole report in one StringBuilder: head with scripts and styles, a contents
    /// sidebar, report details and tool messages, then, only when haveData is true, the fourteen
    /// metric sections and the flagged-task tables. It writes the page to disk and points the
    /// browser at the file.
    /// </summary>
    private void DisplayResults(bool haveData) {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
      sb.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
      sb.AppendLine("<head>");
      sb.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
      sb.AppendLine("<title>Belrovel Project Analyzer - DCMA 14 Point Assessment</title>");
      // printPage and copy_to_clipboard are called by name through InvokeScript from the Print and
      // Copy buttons, so renaming them here breaks those buttons.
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
      sb.AppendLine(".twoColElsLtHdr #container { width: 60em; background: #FFFFFF; margin: 0 auto; border: 1px solid #000000; text-align: left;} ");
      sb.AppendLine(".twoColElsLtHdr #header { background: #DDDDDD; padding: 0 10px; } ");
      sb.AppendLine(".twoColElsLtHdr #header h1 { margin: 0; padding: 10px 0; }");
      sb.AppendLine(".twoColElsLtHdr #sidebar1 {	float: left; width: 18em; background: #EBEBEB; padding: 15px 0; }");
      sb.AppendLine(".twoColElsLtHdr #sidebar1 h3, .twoColElsLtHdr #sidebar1 p {	margin-left: 10px; margin-right: 10px;}");
      sb.AppendLine(".twoColElsLtHdr #mainContent {margin: 0 1.5em 0 19em; } ");
      sb.AppendLine(".twoColElsLtHdr #footer { padding: 0 10px; background:#DDDDDD;} ");
      sb.AppendLine(".twoColElsLtHdr #footer p {	margin: 0; padding: 10px 0; }");
      sb.AppendLine(".fltrt { float: right;	margin-left: 8px;}");
      sb.AppendLine(".fltlft { float: left;	margin-right: 8px;}");
      sb.AppendLine(".clearfloat { clear:both; height:0; font-size: 1px; line-height: 0px;}");
      sb.AppendLine(".style1 {color: #FF0000;font-weight: bold;}");
      sb.AppendLine(".style2 {color: #990000}");
      sb.AppendLine(".noncompliant {color: red; font-weight: bold; }");
      sb.AppendLine(".compliant {color: DarkGreen; font-weight: bold; }");
      sb.AppendLine("--> ");
      sb.AppendLine("</style>");
      // This mark-of-the-web comment makes the embedded browser treat the local file as
      // internet-zone content, which lets the page's script run without a local-file block.
      sb.AppendLine("<!-- saved from url=(0014)about:internet -->");
      sb.AppendLine("</head>");

      sb.AppendLine("<body class=\"twoColElsLtHdr\">");
      sb.AppendLine("<div id=\"container\">");
      sb.AppendLine(" <div id=\"header\"><h1>DCMA 14 Point Assessment</h1></div>");

      // The sidebar links point at the name anchors of the metric sections below. Each href must
      // match its anchor name, for example #ml matches name="ml".
      sb.AppendLine("<div id=\"sidebar1\"><h3>Contents</h3>");
      sb.AppendLine("<p>Report Details</p>");
      // Without data, only Report Details is listed, which matches the main content skipping every
      // metric section.
      if (haveData) {
        sb.AppendLine("<p>1: <a href=\"#ml\">Missing Logic</a> </p>");
        sb.AppendLine("<p>2: <a href=\"#haveleads\">Have Leads (Negative Lags)</a></p>");
        sb.AppendLine("<p>3: <a href=\"#havelags\">Have Lags</a></p>");
        sb.AppendLine("<p>4: <a href=\"#reltypes\">Relationship Types</a></p>");
        sb.AppendLine("<p>5: <a href=\"#hc\">Hard Constraints</a></p>");
        sb.AppendLine("<p>6: <a href=\"#hf\">High Float</a></p>");
        sb.AppendLine("<p>7: <a href=\"#nf\">Negative Float</a></p>");
        sb.AppendLine("<p>8: <a href=\"#hd\">High Duration</a></p>");
        sb.AppendLine("<p>9: <a href=\"#id\">Invalid Dates</a></p>");
        sb.AppendLine("<p>10: <a href=\"#nar\">No Assigned Resources</a></p>");
        sb.AppendLine("<p>11: <a href=\"#mt\">Missed Tasks</a></p>");
        sb.AppendLine("<p>12: <a href=\"#cpt\">Critical Path Test</a></p>");
        sb.AppendLine("<p>13: <a href=\"#cpli\">Critical Path Length Index</a></p>");
        sb.AppendLine("<p>14: <a href=\"#bei\">Baseline Execution Index</a></p>");
      }
      sb.AppendLine("</div>");

      sb.AppendLine("<div id=\"mainContent\">");
      sb.AppendLine("<h2>Report Details</h2>");
      // The date uses the current culture's short format. The project name is HTML-encoded before
      // it is placed in the page.
      sb.AppendLine("<p>Date of Report: <strong>" + System.DateTime.Now.ToShortDateString() + "</strong><br />Project File: <strong>" + System.Net.WebUtility.HtmlEncode(app.ActiveProject.Name) + "</strong></p>");

      // Messages collected by the tool are shown in a table whether or not data was produced, so a
      // run with no results can still explain why.
      if (dcmaTool.messageCount() > 0) {
        List<string> messages = dcmaTool.Messages;
        sb.AppendLine("<table width=\"90%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
        foreach (string message in messages) {
          sb.AppendLine("<tr><td>" + message + "</td></tr>");
        }
        sb.AppendLine("</table><br />&nbsp;<br />");
      }

      // Summary counts come first. Each metric section then colours its score with the compliant
      // or noncompliant CSS class using a fixed threshold, and links to its task table and to a
      // data: URI that WebBrowserResults_Navigating turns into a filter.
      if (haveData) {
        sb.AppendLine("<table width=\"90%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
        sb.AppendLine("<tr>");
        sb.AppendLine("<td valign=\"top\">Total Tasks</td>");
        sb.AppendLine("<td valign=\"top\"><strong>" + dcmaTool.numTotalTasks() + "</strong></td>");
        sb.AppendLine("<td valign=\"top\">Non-summary, non-subproject, non-LOE, non-milestone.</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        sb.AppendLine("<td valign=\"top\">Complete Tasks</td>");
        sb.AppendLine("<td valign=\"top\"><strong>" + dcmaTool.numCompleteTasks() + "</strong></td>");
        sb.AppendLine("<td valign=\"top\">Of Total Tasks, tasks that are 100% complete.</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        sb.AppendLine("<td valign=\"top\">Incomplete Tasks</td>");
        sb.AppendLine("<td valign=\"top\"><strong>" + dcmaTool.numIncompleteTasks() + "</strong></td>");
        sb.AppendLine("<td valign=\"top\">Of Total Tasks, tasks that are not 100% complete.</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        sb.AppendLine("<td valign=\"top\">Baselined as Complete Tasks</td>");
        sb.AppendLine("<td valign=\"top\"><strong>" + dcmaTool.numBaselineTasks() + "</strong></td>");
        sb.AppendLine("<td valign=\"top\">Of Total Tasks, tasks that are baselined to finish on or before the status date.</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        sb.AppendLine("<td valign=\"top\">Relationship Count</td>");
        sb.AppendLine("<td valign=\"top\"><strong>" + dcmaTool.numTotalLinks() + "</strong></td>");
        sb.AppendLine("<td valign=\"top\">Of Total Tasks that are incomplete, the number of dependencies between tasks.</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("</table>");
        
        sb.AppendLine("<a name=\"ml\">");
        sb.AppendLine("<h2>1. Missing Logic</h2>");
        sb.AppendLine("This metric helps you see how well the tasks in the schedule are linked together.  A schedule with a large number of tasks missing predecessors or successors may indicate problems with its logic.<p>");
        sb.AppendLine("The links should be examined to make sure that they make sense.<p>");
        sb.AppendLine("Score: ");
        // Percentages are compared with a strict greater-than. For example, a score of 5.00 is
        // shown in green as compliant, while 5.01 is shown in red as noncompliant.
        float score1 = dcmaTool.MissingLogicScore;
        string compliance = score1 > 5f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%</span>");

        sb.AppendLine("<p>");
        if (dcmaTool.MissingLogicTasks.Count > 0) {
          sb.Append("Missing Logic: <a href=\"#mltasks\">" + dcmaTool.MissingLogicTasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.MissingLogicTasks.Count == 1 ? "" : "s") + "</a>");
          // The data: URI carries a metric code after the comma. Here the code is 1, which the
          // switch in WebBrowserResults_Navigating maps back to MissingLogicTasks.
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,1\">Filter in Project</a>");
        } else {
          sb.AppendLine("Missing Logic: 0 Tasks");
        }

        sb.AppendLine("<a name=\"haveleads\" />");
        sb.AppendLine("<h2>2. Have Leads (Negative Lag)</h2>");
        sb.AppendLine("Having leads (negative lag) in a schedule makes it harder to analyze the critical path, distorts the total float in a schedule, and may cause resource conflicts. For these reasons, using leads in a schedule is not encouraged.<p>");
        sb.AppendLine("Score: ");
        int countHaveLeadTasks = dcmaTool.HaveLeadTasks.Count;
        int linkCount = dcmaTool.numTotalLeads();
        // Leads are judged by count rather than percentage: a single lead link marks the metric
        // noncompliant, whatever HaveLeadScore is.
        compliance = linkCount > 0 ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(linkCount + " (");
        float haveLeadScore = dcmaTool.HaveLeadScore;
        sb.Append(haveLeadScore.ToString("f2"));
        sb.Append("%)");
        sb.AppendLine("</span><p>");
        if (linkCount == 0) {
          sb.AppendLine("Have Leads: 0 links");
        } else {
          sb.Append("Have Leads: <a href=\"#haveleadtasks\">" + countHaveLeadTasks);
          sb.AppendLine(" Task" + (countHaveLeadTasks == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,2\">Filter in Project</a>");
        }

        sb.AppendLine("<a name=\"havelags\" />");
        sb.AppendLine("<h2>3. Have Lags</h2>");
        sb.AppendLine("Having lags in a schedule makes it harder to analyze the critical path and can be used to manipulate float or constrain the schedule.<p>");
        sb.AppendLine("Score: ");
        int taskCount = dcmaTool.HaveLagTasks.Count;
        // linkCount now holds the lag link count. The compliance test for lags
        // uses the percentage with a 5% threshold, not the count.
        linkCount = dcmaTool.numTotalLags();
        score1 = dcmaTool.HaveLagScore;
        compliance = score1 > 5f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(linkCount + " (");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%)</span>");
        sb.AppendLine("<p>");
        if (linkCount == 0) {
          sb.AppendLine("Have Lags: 0 Links");
        } else {
          sb.Append("Have Lags: <a href=\"#havelagtasks\">" + taskCount);
          sb.AppendLine(" Task" + (taskCount == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,3\">Filter in Project</a>");
        }

        sb.AppendLine("<a name=\"reltypes\" />");
        sb.AppendLine("<h2>4. Relationship Types</h2>");
        sb.AppendLine("The Finish-to-Start relationship should account for at least 90% of the links between tasks.  Relationship types like Start-to-Finish should only be used with good justification.<p>");
        sb.AppendLine("Scores:<p>");
        sb.AppendLine("<table border=\"1\" cellspacing=\"0\" cellpadding=\"2\">");
        sb.AppendLine("<tr>");
        sb.AppendLine("<td align=\"left\" valign=\"middle\">FS Links</td>");
        sb.AppendLine("<td align=\"right\" valign=\"middle\">" + dcmaTool.getLinksByType("FS") + "</td>");
        sb.AppendLine("<td align=\"right\" valign=\"middle\">");
        float perc = dcmaTool.FSScore;
        // FS uses the opposite direction to the other tests: at or below 90% is noncompliant. So
        // exactly 90.00 is shown in red, and 90.01 is shown in green.
        compliance = perc <= 90f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(perc.ToString("f2") + "</span></td>");
        sb.Append("</tr>");
        sb.Append("<tr>");
        sb.Append("<td align=\"left\" valign=\"middle\">FF Links</td>");
        sb.Append("<td align=\"right\" valign=\"middle\">" + dcmaTool.getLinksByType("FF") + "</td>");
        sb.Append("<td rowspan=\"2\" align=\"right\" valign=\"middle\">");
        // FF and SS share one score cell through rowspan 2, and a combined FFSSScore above 10% is
        // noncompliant.
        perc = dcmaTool.FFSSScore;
        compliance = perc > 10f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(perc.ToString("f2") + "</span></td>");
        sb.Append("</tr>");
        sb.Append("<tr>");
        sb.Append("<td align=\"left\" valign=\"middle\">SS Links</td>");
        sb.Append("<td align=\"right\" valign=\"middle\">" + dcmaTool.getLinksByType("SS") + "</td>");
        sb.Append("</tr>");
        // Any SF share above zero is flagged noncompliant.
        perc = dcmaTool.SFScore;
        compliance = perc > 0f ? "noncompliant" : "compliant";
        sb.AppendLine("<tr>");
        sb.AppendLine("<td align=\"left\" valign=\"middle\">SF Links</td>");
        sb.AppendLine("<td align=\"right\" valign=\"middle\">" + dcmaTool.getLinksByType("SF") + "</td>");
        sb.AppendLine("<td align=\"right\" valign=\"middle\">");
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(perc.ToString("f2") + "</span></td>");
        sb.Append("</tr>");
        sb.Append("</table><p>");

        if (dcmaTool.RelTypeTasks.Count > 0) {
          sb.Append("Relationship Type: <a href=\"#reltypetasks\">" + dcmaTool.RelTypeTasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.RelTypeTasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,4\">Filter in Project</a>");
        } else {
          sb.AppendLine("Relationship Type: 0 Tasks");
        }
        
        sb.AppendLine("<a name=\"hc\" />");
        sb.AppendLine("<h2>5. Hard Constraints</h2>");
        sb.AppendLine("The use of Hard Constraints prevent the schedule from being driven by links and should only be used with good justification.  The number of tasks with hard constraints should not exceed 5%.<p>");
        sb.AppendLine("Score: ");
        score1 = dcmaTool.HardConstraintScore;
        compliance = score1 > 5f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%</span>");
        sb.AppendLine("<p>");
        if (dcmaTool.HardConstraintTasks.Count > 0) {
          sb.Append("Hard Constraints: <a href=\"#hctasks\">" + dcmaTool.HardConstraintTasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.HardConstraintTasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,5\">Filter in Project</a>");
        } else {
          sb.AppendLine("Hard Constraints: 0 Tasks");
        }
        // The per-constraint breakdown is printed whether or not any hard constraints were found,
        // giving a count of 0 for the empty cases.
        sb.AppendLine("<p>Must Start On: " + dcmaTool.getCountByConstraint("MSO") + " task(s).<br />");
        sb.AppendLine("Must Finish On: " + dcmaTool.getCountByConstraint("MFO") + " task(s).<br />");
        sb.AppendLine("Start No Later Than: " + dcmaTool.getCountByConstraint("SNLT") + " task(s).<br />");
        sb.AppendLine("Finish No Later Than: " + dcmaTool.getCountByConstraint("FNLT") + " task(s).<br />");

        sb.AppendLine("<a name=\"hf\" />");
        sb.AppendLine("<h2>6. High Float</h2>");
        sb.AppendLine("If more than 5% of tasks have float higher than 44 working days, the network might not have the proper logic.<p>");
        sb.AppendLine("Score: ");
        // Same strict 5% threshold as missing logic. The text refers to 44 working days, but that
        // cutoff is applied inside the tool, not here.
        score1 = dcmaTool.HighFloatScore;
        compliance = score1 > 5f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%</span>");
        sb.AppendLine("<p>");
        if (dcmaTool.HighFloatTasks.Count > 0) {
          sb.Append("High Float: <a href=\"#hftasks\">" + dcmaTool.HighFloatTasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.HighFloatTasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,6\">Filter in Project</a>");
        } else {
          sb.AppendLine("High Float: 0 Tasks");
        }

        sb.AppendLine("<a name=\"nf\" />");
        sb.AppendLine("<h2>7. Negative Float</h2>");
        sb.AppendLine("If more than 5% of tasks have negative float (less than 0 working days), there should be a corrective action plan to mitigate the negative float.<p>");
        sb.AppendLine("Score: ");
        score1 = dcmaTool.NegativeFloatScore;
        compliance = score1 > 5f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%</span>");
        sb.AppendLine("<p>");
        if (dcmaTool.NegativeFloatTasks.Count > 0) {
          sb.Append("Negative Float: <a href=\"#nftasks\">" + dcmaTool.NegativeFloatTasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.NegativeFloatTasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,7\">Filter in Project</a>");
        } else {
          sb.AppendLine("Negative Float: 0 Tasks");
        }

        sb.AppendLine("<a name=\"hd\" />");
        sb.AppendLine("<h2>8. High Duration</h2>");
        sb.AppendLine("If more than 5% of tasks have a duration of greater than 44 days, the project may be difficult to manage.  The tasks should be broken up into two or more discrete tasks.<p>");
        sb.AppendLine("Score: ");
        score1 = dcmaTool.HighDurationScore;
        compliance = score1 > 5f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%</span>");
        sb.AppendLine("<p>");
        if (dcmaTool.HighDurationTasks.Count > 0) {
          sb.Append("High Duration: <a href=\"#hdtasks\">" + dcmaTool.HighDurationTasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.HighDurationTasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,8\">Filter in Project</a>");
        } else {
          sb.AppendLine("High Duration: 0 Tasks");
        }

        sb.AppendLine("<a name=\"id\" />");
        sb.AppendLine("<h2>9. Invalid Dates</h2>");
        sb.AppendLine("Tasks that haven't yet started should not have projected start or finish dates before the status date.  If they do, we know already that they're wrong.  For the same reason, there should not be any actual start dates after the status date.<p>");
        sb.AppendLine("Scores:<p>");
        // taskCount is reused as the count for the invalid date sections and No
        // Assigned Resources. For invalid forecast dates, compliance depends on the task count, so
        // any single task is flagged.
        taskCount = dcmaTool.InvalidForecastDatesTasks.Count;
        compliance = taskCount > 0 ? "noncompliant" : "compliant";
        sb.AppendLine("Invalid Forecast Dates: ");
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(" (" + dcmaTool.InvalidForecastDatesScore.ToString("f2") + "%)");
        sb.AppendLine("</span>&nbsp;&nbsp;&nbsp;");
        if (taskCount == 0) {
          sb.AppendLine("0 Tasks <span class=\"compliant\">(0.0%)</span>");
        } else {
          sb.Append("<a href=\"#ifdtasks\">" + taskCount + " Task" + (taskCount == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,9f\">Filter in Project</a>");
        }

        // Invalid actual dates use their own filter code, 9a, so the navigation handler can tell
        // them apart from forecast dates (9f).
        taskCount = dcmaTool.InvalidActualDatesTasks.Count;
        compliance = taskCount > 0 ? "noncompliant" : "compliant";
        sb.AppendLine("<br />Invalid Actual Dates: ");
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(" (" + dcmaTool.InvalidActualDatesScore.ToString("f2") + "%)");
        sb.AppendLine("</span>&nbsp;&nbsp;&nbsp;");
        if (taskCount == 0) {
          sb.AppendLine("0 Tasks <span class=\"compliant\">(0.0%)</span>");
        } else {
          sb.Append("<a href=\"#iadtasks\">" + taskCount + " Task" + (taskCount == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,9a\">Filter in Project</a><p>");
        }

        sb.AppendLine("<a name=\"nar\" />");
        sb.AppendLine("<h2>10. No Assigned Resources</h2>");
        sb.AppendLine("Tasks that have at least one day of duration should have baseline work and/or cost assigned.  Otherwise, cost projections for the project will not be valid.<p>");
        sb.AppendLine("Score: ");
        // As with invalid dates, any flagged task makes this metric noncompliant, whatever the
        // percentage shows.
        taskCount = dcmaTool.NoAssignedResourcesTasks.Count;
        score1 = dcmaTool.NoAssignedResourcesScore;
        compliance = taskCount > 0 ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%</span>");
        sb.AppendLine("<p>");
        if (taskCount > 0) {
          sb.Append("No Assigned Resources: <a href=\"#nartasks\">" + taskCount);
          sb.AppendLine(" Task" + (taskCount == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,10\">Filter in Project</a>");
        } else {
          sb.AppendLine("No Assigned Resources: 0 Tasks");
        }

        sb.AppendLine("<a name=\"mt\" />");
        sb.AppendLine("<h2>11. Missed Tasks</h2>");
        sb.AppendLine("If more than 5% of tasks were missed, the schedule is not adequately meeting the baseline plan. Missed tasks are indicated with a Finish Variance greater than 0.<p>");
        sb.AppendLine("Score: ");
        // Missed tasks use the strict 5% threshold. The Finish Variance rule quoted in the text is
        // applied inside the tool.
        score1 = dcmaTool.MissedTasksScore;
        compliance = score1 > 5f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f2"));
        sb.AppendLine("%</span>");
        sb.AppendLine("<p>");
        if (dcmaTool.MissedTasks.Count > 0) {
          sb.Append("Missed Tasks: <a href=\"#mtasks\">" + dcmaTool.MissedTasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.MissedTasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,11\">Filter in Project</a>");
        } else {
          sb.AppendLine("Missed Tasks: 0 Tasks");
        }

        // The critical path test is only described. Nothing in it reads tool data, and it has no
        // score or filter link.
        sb.AppendLine("<a name=\"cpt\" />");
        sb.AppendLine("<h2>12. Critical Path Test</h2>");
        sb.AppendLine("This test must be run manually, using instructions shown below.<p>");
        sb.AppendLine("The purpose of the test is to check the integrity of the critical path by ");
        sb.AppendLine("making sure a delay introduced into the path has the appropriate impact on ");
        sb.AppendLine("the end date.<p>");
        sb.AppendLine("<strong>Instructions:<br></strong>");
        sb.AppendLine("<ol>");
        sb.AppendLine("<li>Use the Trace Tool to calculate the longest chain of tasks from the ");
        sb.AppendLine("status date to the project completion date (or a major project milestone.</li>");
        sb.AppendLine("<li>Make a note of the Early Finish date of the task at the end of the longest path.</li>");
        sb.AppendLine("<li><i>On a copy of the project schedule</i>, select a task at the beginning ");
        sb.AppendLine("of the longest path and add 600 days to the Remaining Duration.</li>");
        sb.AppendLine("<li>Compare the new value of the Early Finish date on the last task in the longest path and ");
        sb.AppendLine("verify that it slipped by 600 days.</li>");
        sb.AppendLine("</ol>");
        sb.AppendLine("If the task slipped by 600 days, the critical path is sound.  If it did not slip by 600 days,");
        sb.AppendLine("it is likely that there are one or more problems affecting the integrity of the critical path.");

        sb.AppendLine("<a name=\"cpli\" />");
        sb.AppendLine("<h2>13. Critical Path Length Index (CPLI)</h2>");
        sb.AppendLine("The CPLI gives you an indicator on the likelihood of completing the schedule on time.<p>");
        sb.AppendLine("The Longest Path tool was used to calculate the longest path from today until the end of the project, as indicated by the task with the latest finish date.<p>");
        sb.AppendLine("Note: You should use the Longest Path tool and check the other scores in this tool to make sure that the critical path makes sense.<p>");
        // The latest finish is formatted as MM/dd/yyyy, and the task name is HTML-encoded, like
        // other task names in the report.
        sb.AppendLine("Latest Finish Date: " + dcmaTool.LatestFinish.ToString("MM/dd/yyyy") + "<br>");
        sb.AppendLine("Task With Latest Finish Date: " + System.Net.WebUtility.HtmlEncode(dcmaTool.LatestFinishTask.Name) + "<br>");
        float duration = dcmaTool.CpliLengthInDays;
        sb.AppendLine("Length of Longest Path: " + duration.ToString("f2") + " days<br>");
        float totalFloat = dcmaTool.CpliFloatInDays;
        sb.AppendLine("Total Float: " + totalFloat.ToString("f3") + " days<p>");
        sb.AppendLine("CPLI: ");
        // A score is shown only when the path length is positive, to two-decimal-free precision of
        // six places, and below 0.95 is noncompliant. A CpliScore of -1 instead shows the tool's
        // error text, and any other case gets a bare message.
        if (dcmaTool.CpliLength > 0) {
          score1 = dcmaTool.CpliScore;
          compliance = score1 < 0.95f ? "noncompliant" : "compliant";
          sb.Append("<span class=\"" + compliance + "\">");
          sb.Append(score1.ToString("f6"));
          sb.AppendLine("</span>");
          sb.AppendLine("<p>");
        } else if (dcmaTool.CpliScore == -1) {
          sb.AppendLine("could not be calculated.<p>" + dcmaTool.CPLIErrorText + "</p>");
        } else {
          sb.AppendLine("could not be calculated.");
        }

        sb.AppendLine("<a name=\"bei\" />");
        sb.AppendLine("<h2>14. Baseline Execution Index (BEI)</h2>");
        sb.AppendLine("The Baseline Execution Index measures the tasks that were completed as a percentage of the tasks that <i>should have</i> been completed per the original (baseline) plan.<p>");
        sb.AppendLine("Scores: <p>");
        sb.AppendLine("Tasks that Finished / Tasks That Should Have Finished: ");
        // Both BEI variants use the same rule: below 0.95 is noncompliant, so 0.949 is shown in
        // red and 0.950 in green.
        score1 = dcmaTool.TraditionalBEIScore;
        compliance = score1 < 0.95f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f3"));
        sb.AppendLine("</span>");
        sb.AppendLine("<br />");
        sb.AppendLine("Revised formula, penalizing for no Baseline Finish: ");
        score1 = dcmaTool.RevisedBEIScore;
        compliance = score1 < 0.95f ? "noncompliant" : "compliant";
        sb.Append("<span class=\"" + compliance + "\">");
        sb.Append(score1.ToString("f3"));
        sb.AppendLine("</span>");

        sb.AppendLine("<p>");
        if (dcmaTool.TraditionalBEITasks.Count > 0) {
          sb.Append("Baseline Execution Index (BEI): <a href=\"#traditionalbeitasks\">" + dcmaTool.TraditionalBEITasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.TraditionalBEITasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,14t\">Filter in Project</a><br />");
        } else {
          sb.AppendLine("Baseline Execution Index (BEI): 0 Tasks<br />");
        }

        if (dcmaTool.RevisedBEITasks.Count > 0) {
          sb.Append("Revised Baseline Execution Index (BEI): <a href=\"#revisedbeitasks\">" + dcmaTool.RevisedBEITasks.Count);
          sb.AppendLine(" Task" + (dcmaTool.RevisedBEITasks.Count == 1 ? "" : "s") + "</a>");
          sb.AppendLine("&nbsp;&nbsp;&nbsp;<a href=\"data:text/html;charset=utf-8,14r\">Filter in Project</a>");
        } else {
          sb.AppendLine("Revised Baseline Execution Index (BEI): 0 Tasks");
        }

        // Flagged-task tables follow in metric order. Each is written only when its dictionary has
        // entries, and its name anchor is the target of the task-count link in the matching
        // section.
        sb.AppendLine("<h2 class=\"style2\">Flagged Tasks</h2>");

        if (dcmaTool.MissingLogicTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"mltasks\"><strong>Missing Logic:</strong></p>");
          drawTable(sb, dcmaTool.MissingLogicTasks);
        }

        if (dcmaTool.HaveLeadTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"haveleadtasks\"><strong>Have Leads (Negative Lag):</strong></p>");
          drawTable(sb, dcmaTool.HaveLeadTasks);
        }

        if (dcmaTool.HaveLagTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"havelagtasks\"><strong>Have Lags:</strong></p>");
          drawTable(sb, dcmaTool.HaveLagTasks);
        }

        if (dcmaTool.RelTypeTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"reltypetasks\"><strong>Relationship Type:</strong></p>");
          drawTable(sb, dcmaTool.RelTypeTasks);
        }

        if (dcmaTool.HardConstraintTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"hctasks\"><strong>Hard Constraint:</strong></p>");
          drawTable(sb, dcmaTool.HardConstraintTasks);
        }

        if (dcmaTool.HighFloatTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"hftasks\"><strong>High Float:</strong></p>");
          drawTable(sb, dcmaTool.HighFloatTasks);
        }

        if (dcmaTool.NegativeFloatTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"nftasks\"><strong>Negative Float:</strong></p>");
          drawTable(sb, dcmaTool.NegativeFloatTasks);
        }

        if (dcmaTool.HighDurationTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"hdtasks\"><strong>High Duration:</strong></p>");
          drawTable(sb, dcmaTool.HighDurationTasks);
        }

        if (dcmaTool.InvalidForecastDatesTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"ifdtasks\"><strong>Invalid Forecast Dates:</strong></p>");
          drawTable(sb, dcmaTool.InvalidForecastDatesTasks);
        }

        if (dcmaTool.InvalidActualDatesTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"iadtasks\"><strong>Invalid Actual Dates:</strong></p>");
          drawTable(sb, dcmaTool.InvalidActualDatesTasks);
        }

        if (dcmaTool.NoAssignedResourcesTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"nartasks\"><strong>No Assigned Resources:</strong></p>");
          drawTable(sb, dcmaTool.NoAssignedResourcesTasks);
        }

        if (dcmaTool.MissedTasks.Count > 0) {
          sb.AppendLine("<p><a name=\"mtasks\"><strong>Missed Tasks:</strong></p>");
          drawTable(sb, dcmaTool.MissedTasks);
        }

        if (dcmaTool.TraditionalBEITasks.Count > 0) {
          sb.AppendLine("<p><a name=\"traditionalbeitasks\"><strong>Baseline Execution Index (BEI) Tasks:</strong></p>");
          drawTable(sb, dcmaTool.TraditionalBEITasks);
        }

        if (dcmaTool.RevisedBEITasks.Count > 0) {
          sb.AppendLine("<p><a name=\"revisedbeitasks\"><strong>Revised Baseline Execution Index (BEI) Tasks:</strong></p>");
          drawTable(sb, dcmaTool.RevisedBEITasks);
        }
      }

      // The closing markup is written whether or not data was present, so both forms of the page
      // are complete documents.
      sb.AppendLine("<p><br class=\"clearfloat\" />");
      sb.AppendLine("</div>");
      sb.AppendLine("</div>");

      sb.AppendLine("</BODY>");
      sb.AppendLine("</HTML>");

      // The report always goes to the same file in the app data folder, so each run overwrites the
      // previous one.
      string outputFile = appDataFolder + "\\DCMA14ptAssessment.html";
      // WriteLine(object) writes the builder's text. A failed open or write shows a message and
      // returns before navigation, so Print and Copy stay disabled for that run.
      try {
        using (StreamWriter outfile = new System.IO.StreamWriter(outputFile)) {
          outfile.WriteLine(sb);
        }
      } catch (Exception) {
        MessageBox.Show("Could not write to the DCMA 14 Point Assessment results file.");
        return;
      }

      // Loading the file, rather than a string, gives the page a .html URI.
      // WebBrowserResults_Navigating relies on that to allow it and its in-page anchor links.
      WebBrowserResults.Source = new System.Uri(outputFile, System.UriKind.Absolute);

      // Enabled only after a page with the script functions has been loaded.
      buttonPrint.IsEnabled = true;
      buttonCopyToClipboard.IsEnabled = true;

      return;
    }

    /// <summary>
    /// Writes one row per task in the dictionary's value order, showing name, ID, UniqueID and
    /// finish date. The dictionary keys are not used.
    /// </summary>
    private void drawTable(StringBuilder sb, Dictionary<int, MSP.Task> tasks) {
      sb.AppendLine("<table width=\"90%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
      sb.AppendLine("<tr><td><strong>Task</strong></td><td align=\"center\"><strong>ID</strong></td><td align=\"center\"><strong>UID</strong></td><td><strong>Finish</strong></td></tr>");
      foreach (MSP.Task thisTask in tasks.Values) {
        sb.AppendLine("<tr>");
        sb.AppendLine("<td>" + System.Net.WebUtility.HtmlEncode(thisTask.Name) + "</td>");
        sb.AppendLine("<td align=\"center\">" + thisTask.ID + "</td>");
        sb.AppendLine("<td align=\"center\">" + thisTask.UniqueID + "</td>");
        // Finish comes back from interop as an object, so it is unboxed to DateTime before being
        // formatted as MM/dd/yyyy.
        System.DateTime finish = (System.DateTime)thisTask.Finish;
        sb.AppendLine("<td>" + finish.ToString("MM/dd/yyyy") + "</td>");
        sb.AppendLine("</tr>");
      }
      sb.AppendLine("</table>");
    }

    /// <summary>
    /// Calls printPage in the loaded report, so it needs DisplayResults to have loaded a page
    /// first.
    /// </summary>
    private void buttonPrint_Click(object sender, RoutedEventArgs e) {
      WebBrowserResults.InvokeScript("printPage");
    }

    /// <summary>
    /// Runs the page's copy_to_clipboard script, which selects the whole document, copies it and
    /// clears the selection.
    /// </summary>
    private void buttonCopyToClipboard_Click(object sender, RoutedEventArgs e) {
      WebBrowserResults.InvokeScript("copy_to_clipboard");
    }

    /// <summary>
    /// Opens the local help page. Any failure is written to the log only, without a message to the
    /// user.
    /// </summary>
    private void ButtonHelp_Click(object sender, RoutedEventArgs e) {
      try {
        string pathToShow = Win32Helper.GetLocalPath("help\\tools\\dcma14ptassessment\\default.htm");
        System.Windows.Forms.Help.ShowHelp(null, pathToShow);
      } catch (Exception ex) {
        log.WriteLogLine(LogType.Error, "Exception in ButtonHelp_Click");
        log.WriteLogLine(LogType.Error, ex.Message);
        log.WriteLogLine(LogType.Error, ex.StackTrace);
        return;
      }
    }

    /// <summary>
    /// Replaces the saved MRU list with the control's current history and saves settings, so the
    /// file list comes back the next time the window opens.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
      Properties.Settings.Default.DCMAMRU.Clear();
      foreach (string file in fileHistoryControl.FileNameHistory) {
        Properties.Settings.Default.DCMAMRU.Add(file);
      }
      Properties.Settings.Default.Save();
    }

    /// <summary>
    /// Analyze is enabled only when the selected path is non-empty and the file exists on disk.
    /// Otherwise it stays disabled.
    /// </summary>
    private void fileHistoryControl_FileSelectionChanged(object sender, RoutedEventArgs e) {
      buttonAnalyze.IsEnabled = false;
      if (!string.IsNullOrEmpty(fileHistoryControl.SelectedFile)) {
        buttonAnalyze.IsEnabled = File.Exists(fileHistoryControl.SelectedFile);
      }
    }

    /// <summary>
    /// The four Click handlers only refresh which LOE combo box is enabled. The separate Checked
    /// handlers take care of default selections.
    /// </summary>
    private void radioButtonLOENotIdentified_Click(object sender, RoutedEventArgs e) {
      UpdateControls();
    }

    private void radioButtonLOECustomFlag_Click(object sender, RoutedEventArgs e) {
      UpdateControls();
    }

    private void radioButtonLOECustomTextField_Click(object sender, RoutedEventArgs e) {
      UpdateControls();
    }

    private void radioButtonLOEFilter_Click(object sender, RoutedEventArgs e) {
      UpdateControls();
    }
    
    /// <summary>
    /// Filters every navigation in the report browser. Other URIs that are not .html are cancelled.
    /// The report file and its anchors are allowed. data: URIs are treated as filter commands for
    /// the selected metric's tasks.
    /// </summary>
    private void WebBrowserResults_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e) {
      System.Uri dataURI = e.Uri;
      string uriString = dataURI.OriginalString;

      // This blocks navigation to any address other than the report file and data: links, keeping
      // the browser on the report.
      if (!uriString.StartsWith("data") && !uriString.Contains(".html")) {
        //Cancel the load...
        e.Cancel = true;
        return;
      }

      // .html URIs include the report file itself and its #anchor links, since the anchors resolve
      // against the file's path.
      if (!uriString.StartsWith("data")) {
        e.Cancel = false;
        return;
      }

      // The prefix "data:text/html;charset=utf-8," is 29 characters long, so skipping it leaves
      // only the metric code, for example "9f" from the forecast-date link.
      string whatToShow = uriString.Substring(29);
      List<string> tasksToFilter;
      // Each case must match the code written after the comma in the report's Filter in Project
      // links, such as 14t and 14r for the two BEI lists.
      switch (whatToShow) {
        case "1":
          tasksToFilter = buildListFrom(dcmaTool.MissingLogicTasks);
          break;
        case "2":
          tasksToFilter = buildListFrom(dcmaTool.HaveLeadTasks);
          break;
        case "3":
          tasksToFilter = buildListFrom(dcmaTool.HaveLagTasks);
          break;
        case "4":
          tasksToFilter = buildListFrom(dcmaTool.RelTypeTasks);
          break;
        case "5":
          tasksToFilter = buildListFrom(dcmaTool.HardConstraintTasks);
          break;
        case "6":
          tasksToFilter = buildListFrom(dcmaTool.HighFloatTasks);
          break;
        case "7":
          tasksToFilter = buildListFrom(dcmaTool.NegativeFloatTasks);
          break;
        case "8":
          tasksToFilter = buildListFrom(dcmaTool.HighDurationTasks);
          break;
        case "9f":
          tasksToFilter = buildListFrom(dcmaTool.InvalidForecastDatesTasks);
          break;
        case "9a":
          tasksToFilter = buildListFrom(dcmaTool.InvalidActualDatesTasks);
          break;
        case "10":
          tasksToFilter = buildListFrom(dcmaTool.NoAssignedResourcesTasks);
          break;
        case "11":
          tasksToFilter = buildListFrom(dcmaTool.MissedTasks);
          break;
        case "14t":
          tasksToFilter = buildListFrom(dcmaTool.TraditionalBEITasks);
          break;
        case "14r":
          tasksToFilter = buildListFrom(dcmaTool.RevisedBEITasks);
          break;
        // An unrecognised code produces an empty list, which is still passed to the provider
        // below.
        default:
          tasksToFilter = new List<string>();
          break;
      }

      // The filter is always applied through the first task provider in the list.
      List<GALDEVIOCommon.ITaskProvider> taskProviders = GALDEVIOInternal.Objects.TaskProviderPluginManager.Instance.GetTaskProviderList();
      taskProviders[0].PerformFilterOnTasks(tasksToFilter);
    }

    /// <summary>
    /// Builds keys in the form "project full name|UniqueID", for example "Plan.mpp|42" with the
    /// full path in front, which is the format passed to PerformFilterOnTasks.
    /// </summary>
    private List<string> buildListFrom(Dictionary<int, MSP.Task> taskDict) {
      List<string> listTasksToFilter = new List<string>();
      foreach (MSP.Task item in taskDict.Values) {
        // The current active project's FullName is used for every entry, not anything stored on
        // the task.
        listTasksToFilter.Add(app.ActiveProject.FullName + "|" + item.UniqueID);
      }
      return listTasksToFilter;
    }

    /// <summary>
    /// Choosing the date range option fills an empty picker with today's date, so a custom period
    /// normally has a real end date instead of DateTime.MaxValue.
    /// </summary>
    private void radioButtonDateRange_Checked(object sender, RoutedEventArgs e) {
      if (!dateTimePickerDPPTo.Value.HasValue) {
        dateTimePickerDPPTo.Value = System.DateTime.Today;
      }
    }

    /// <summary>
    /// Selects the first flag field when none is chosen, so buttonAnalyze_Click finds a
    /// SelectedItem to read when the list is not empty.
    /// </summary>
    private void radioButtonLOECustomFlag_Checked(object sender, RoutedEventArgs e) {
      if (comboBoxLOEFlagField.SelectedIndex < 0) {
        comboBoxLOEFlagField.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Same default selection for the text field list, which buttonAnalyze_Click reads through
    /// SelectedItem.
    /// </summary>
    private void radioButtonLOECustomTextField_Checked(object sender, RoutedEventArgs e) {
      if (comboBoxLOETextFieldName.SelectedIndex < 0) {
        comboBoxLOETextFieldName.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Selects the first filter when none is chosen. The filter name is read whenever a selection
    /// exists, whatever option is checked.
    /// </summary>
    private void radioButtonLOEFilter_Checked(object sender, RoutedEventArgs e) {
      if (comboBoxLOEFilterName.SelectedIndex < 0) {
        comboBoxLOEFilterName.SelectedIndex = 0;
      }
    }

  }
}
