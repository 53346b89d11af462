/*
 * Finds circular dependency chains among the tasks of a Microsoft Project file and shows them as
 * an HTML report in an embedded browser. Begin Check opens the chosen file and runs
 * findCircularDependencies on a background worker. That method gets successor and predecessor
 * tables from ToolUtils, repeatedly trims nodes with no predecessors and then nodes with no
 * successors, and walks what remains from a synthetic root "0" to collect each chain that revisits
 * a node into _thePaths. On completion buildReport writes those chains to dependencies.html.
 * Clicking a chain link in the report is caught by the Navigating handler, which marks that
 * chain's tasks in Project and applies a marked-task filter; while the worker runs, the Begin
 * button acts as Cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Office.Interop.MSProject;
using Microsoft.Win32;
using pculib;
using GALDEVIOInternal;
using GALDEVIOInternal.Objects;
using rs = GALDEVIO.Tools.Properties.Resources;

namespace GALDEVIO.Tools
{
    /// <summary>
    /// Interaction logic for CircularDependencyChecker.xaml
    /// </summary>
    public partial class CircularDependencyChecker
    {
        #region fields

        /// <summary>
        /// Cycles found by surf, each a slash-delimited UID string that starts and ends with the
        /// same UID, e.g. "/5/7/5/"; cleared at each Begin Check and read by buildReport.
        /// </summary>
        private readonly List<string> _thePaths = new List<string>();
        /// <summary>
        /// Passed for every optional argument of the Project COM calls in filter and
        /// RunMarkedTaskFilter.
        /// </summary>
        private object missing = Type.Missing;

        private readonly string appDataFolder;
        private readonly string appName;
        private _MSProject app;
        private Project project;
        private SPLog log;
        /// <summary>
        /// Adjacency table keyed by task UID string, giving the UIDs of each task's successors;
        /// trimming and the synthetic "0" root change it in place, so after
        /// findCircularDependencies it holds only the remaining graph.
        /// </summary>
        private Dictionary<string, List<string>> successors;
        /// <summary>
        /// Reverse table from UID to predecessor UIDs; surf reads its counts to decide whether a
        /// single-successor run may be followed.
        /// </summary>
        private Dictionary<string, List<string>> predecessors;
        /// <summary>
        /// UIDs already visited by surf; attachToFirstUnprocessed starts a new walk only from a
        /// node not in this list. Reset to null on each Begin Check and created on first use.
        /// </summary>
        private List<string> processed;
        /// <summary>
        /// Node count from ToolUtils, decremented once per trimmed node; shown in LabelNodesText
        /// through progress reports.
        /// </summary>
        private int totalNodes;
        /// <summary>
        /// Start node of the current walk, linked under the synthetic root "0".
        /// </summary>
        private string firstSuccessor;
        /// <summary>
        /// Counts uid/chain pairs queued on the ToolUtils buffer, including each walk's root pair.
        /// </summary>
        private long totalPaths = 0;
        /// <summary>
        /// Counts pairs read back from the buffer and passed to surf.
        /// </summary>
        private long numPathsChecked = 0;

        /// <summary>
        /// Created anew on each Begin Check; UpdateProgress does nothing while it is null.
        /// </summary>
        private ExtendedBackgroundWorker backgroundWorker;

        #endregion

        #region constructor

        /// <summary>
        /// Receives an existing Project application object; the other constructor leaves it null so
        /// Window_Loaded launches one.
        /// </summary>
        public CircularDependencyChecker(_MSProject app, string appDataFolder, string appName)
        {
            this.app = app;
            this.appDataFolder = appDataFolder;
            this.appName = appName;
            Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
        }

        public CircularDependencyChecker(string appDataFolder, string appName)
        {
            this.app = null;
            this.appDataFolder = appDataFolder;
            this.appName = appName;
            Owner = System.Windows.Application.Current.MainWindow;
            InitializeComponent();
        }

        #endregion

        #region UI interaction

        /// <summary>
        /// Ensures a Project application exists, disables the report buttons until a check
        /// succeeds, opens dc.log in appDataFolder, and fills the file history from the saved
        /// CircularMRU setting, creating an empty collection first so a missing setting can be read
        /// and later saved.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (app == null)
            {
                PCUtil pcutil = new PCUtil();
                app = pcutil.LaunchProject();
            }
            buttonPrint.IsEnabled = false;
            buttonCopyToClipboard.IsEnabled = false;
            project = ProjectUtils.TryGetActiveProject(app);
            log = new SPLog(appDataFolder, "dc.log", LogType.Info);

            if(Properties.Settings.Default.CircularMRU == null)
            {
                Properties.Settings.Default.CircularMRU = new System.Collections.Specialized.StringCollection();
            }

            fileHistoryControl.FileNameHistory =
                new ObservableCollection<string>(Properties.Settings.Default.CircularMRU.ToList<string>().ToObservableCollection<string>());

            // Preselects the active project's file in the history control unless its full name is
            // "Project1".
            if (app.ActiveProject != null && project.FullName != "Project1")
            {
                fileHistoryControl.SelectedFile = project.FullName;
            }

            Activate();

        }

        /// <summary>
        /// Attached to the Begin button's Click only while the worker runs; does nothing if the
        /// worker has finished or a cancel is already pending.
        /// </summary>
        private void buttonCancelCheck_Click(object sender, RoutedEventArgs e)
        {
            if (backgroundWorker.IsBusy && !backgroundWorker.CancellationPending)
            {
                Globals.Log.WriteLogLine(LogType.Info, "Cancel clicked during Circular Dependency calculation");
                backgroundWorker.StopImmediately();
            }
        }

        private void buttonBeginCheck_Click(object sender, RoutedEventArgs e)
        {
            // TryOpenFile returns a non-empty message on failure, in which case no check starts.
            string retVal = ProjectUtils.TryOpenFile(app, fileHistoryControl.SelectedFile, false);
            if (!String.IsNullOrEmpty(retVal))
            {
                MessageBox.Show("Unable to open file: " + fileHistoryControl.SelectedFile + ". " + retVal);
                return;
            }
            // Rereads the active project after the open because report and filter use this field,
            // then resets results from any earlier run.
            project = ProjectUtils.TryGetActiveProject(app);
            textBoxProgress.Text = "";
            totalNodes = 0;
            _thePaths.Clear();
            processed = null;
            animatedProgressBar1.Value = 0;
            
            // Swaps the click handler so the same button cancels; removing with a new delegate
            // works because delegates with the same target and method compare equal.
            // backgroundWorker_RunWorkerCompleted swaps it back.
            this.buttonBeginCheck.Click -= new RoutedEventHandler(this.buttonBeginCheck_Click);
            this.buttonBeginCheck.Click += new RoutedEventHandler(this.buttonCancelCheck_Click);
            this.buttonBeginCheck.Content = "Cancel";

            // A new worker per run, so its handlers are attached once per instance and never
            // accumulate.
            backgroundWorker = new ExtendedBackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(
                    this.backgroundWorker_RunWorkerCompleted);
            backgroundWorker.ProgressChanged +=
                new System.ComponentModel.ProgressChangedEventHandler(
                    this.backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerAsync();

        }

        /// <summary>
        /// Runs on the worker thread; UI updates go only through UpdateProgress, and results stay
        /// in fields that RunWorkerCompleted reads on the UI thread.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            findCircularDependencies();
        }

        /// <summary>
        /// Skips everything once a cancel is pending. Many calls pass -1 and empty text; those only
        /// refresh the node count label from totalNodes, which the trimming loops decrement. A
        /// percentage of 0 or less leaves the bar unchanged.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (!backgroundWorker.CancellationPending)
            {
                if (e.UserState != null && e.UserState.ToString().Length > 0)
                {
                    textBoxProgress.AppendText(e.UserState.ToString());
                    textBoxProgress.ScrollToEnd();
                }

                if (e.ProgressPercentage > 0)
                {
                    animatedProgressBar1.Value = e.ProgressPercentage;
                }

                if (LabelNodesText.Content.ToString() != totalNodes.ToString(CultureInfo.CurrentCulture))
                {
                    LabelNodesText.Content = totalNodes.ToString(CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Error and cancel paths keep the report buttons disabled; only a normal finish builds the
        /// report, and an empty path from buildReport means writing failed, so the browser is not
        /// navigated. Every path restores the Begin handler and caption.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                buttonCopyToClipboard.IsEnabled = false;
                buttonPrint.IsEnabled = false;
                textBoxProgress.AppendText(e.Error.Message + System.Environment.NewLine);
            }
            else if (!(e.Cancelled))
            {
                String resultsURI = buildReport();
                if (resultsURI.Length > 0)
                    WebBrowserResults.Source = new Uri(resultsURI);
                buttonPrint.IsEnabled = true;
                buttonCopyToClipboard.IsEnabled = true;
                LabelNodesText.Content = totalNodes.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                // Cancelled
                buttonCopyToClipboard.IsEnabled = false;
                buttonPrint.IsEnabled = false;
                textBoxProgress.AppendText("Cancelled" + System.Environment.NewLine);
            }

            this.buttonBeginCheck.Click += new RoutedEventHandler(this.buttonBeginCheck_Click);
            this.buttonBeginCheck.Click -= new RoutedEventHandler(this.buttonCancelCheck_Click);
            this.buttonBeginCheck.Content = "Begin Check";

        }
        #endregion

        #region private methods

        /// <summary>
        /// Order matters: both tables come from the same ToolUtils data, entry trimming needs the
        /// predecessor table, and findChains then works only on nodes left with predecessors and
        /// successors. Percentages from 10 to 100 drive the bar; -1 only adds text.
        /// </summary>
        private void findCircularDependencies()
        {
            UpdateProgress(10, DateTime.Now.ToString(CultureInfo.CurrentCulture) + Environment.NewLine);
            UpdateProgress(10, "Building successor table . . ." + Environment.NewLine);
            ToolUtils toolUtils = new ToolUtils(false, appDataFolder);
            toolUtils.buildData();
            successors = toolUtils.buildSuccessors();
            totalNodes = toolUtils.TotalNodes;

            UpdateProgress(20, "Building Predecessor table . . ." + Environment.NewLine);
            predecessors = toolUtils.buildPredecessors();

            UpdateProgress(30, "Building Predecessor table . . ." + Environment.NewLine);
            trimEntryNodes();

            UpdateProgress(40, "");
            trimExitNodes();

            UpdateProgress(50, "");
            // An acyclic graph always has a node with no predecessors, so entry trimming removes
            // every node of it; a count of zero therefore means no chain exists.
            if(totalNodes == 0)
            {
                UpdateProgress(-1, "There are no circular dependency chains in the project." + Environment.NewLine);
            }
            else
            {
                findChains(toolUtils);
            }

            UpdateProgress(80, "");
            UpdateProgress(100, "");
            UpdateProgress(-1, DateTime.Now.ToString(CultureInfo.CurrentCulture) + Environment.NewLine);
            UpdateProgress(-1, "Job Complete." + Environment.NewLine);
        }

        /// <summary>
        /// Repeats passes until one removes nothing. A node whose predecessor list is absent or
        /// empty is removed from successors and from every predecessor list, which can leave its
        /// successors without predecessors for the next pass. E.g. A→B, B→C, C→B: pass one removes
        /// A, pass two finds B still has C as a predecessor and stops, leaving B and C.
        /// </summary>
        private void trimEntryNodes()
        {
            UpdateProgress(-1, "First Processing Phase . . ." + Environment.NewLine);
            bool trimmed = true;
            List<string> toRemove = new List<string>();
            while (trimmed)
            {
                trimmed = false;
                foreach (string uid in successors.Keys)
                {
                    if (!(predecessors.ContainsKey(uid)) || predecessors[uid].Count == 0)
                    {
                        trimmed = true;
                        // Removal waits for the second loop because a Dictionary cannot be changed
                        // while its keys are being enumerated.
                        toRemove.Add(uid);
                    }
                    UpdateProgress(-1, "");
                }
                foreach (string u in toRemove)
                {
                    successors.Remove(u);
                    erasePred(u);
                    totalNodes--;
                    UpdateProgress(-1, "");
                }
                toRemove.Clear();
                UpdateProgress(-1, "");
            }
        }

        /// <summary>
        /// Removes the UID from every predecessor list; editing the lists during the key
        /// enumeration is allowed because the dictionary itself is not changed.
        /// </summary>
        private void erasePred(string preduid)
        {
            foreach (string uid in predecessors.Keys)
            {
                List<string> preds = predecessors[uid];
                if (preds.Contains(preduid))
                {
                    preds.Remove(preduid);
                }
            }
        }

        /// <summary>
        /// Mirror of trimEntryNodes for nodes with no successors: each pass removes them and strips
        /// them from every successor list, repeating until a pass finds none. E.g. with A→B, B→C,
        /// B→D, C→B, entry trimming leaves B, C, D, and this pass removes D, leaving the cycle B,
        /// C.
        /// </summary>
        private void trimExitNodes()
        {
            UpdateProgress(-1, "Second Processing Phase . . ." + Environment.NewLine);
            bool trimmed = true;
            List<string> toRemove = new List<string>();
            while (trimmed)
            {
                trimmed = false;
                foreach (string uid in successors.Keys)
                {
                    if (successors[uid].Count == 0)
                    {
                        trimmed = true;
                        toRemove.Add(uid);
                    }
                    UpdateProgress(-1, "");
                }
                foreach (string u in toRemove)
                {
                    successors.Remove(u);
                    eraseSucc(u);
                    totalNodes--;
                    UpdateProgress(-1, "");
                }
                toRemove.Clear();
                UpdateProgress(-1, "");
            }
        }

        /// <summary>
        /// Same pattern as erasePred, applied to the successor lists.
        /// </summary>
        private void eraseSucc(string succuid)
        {
            foreach (string uid in successors.Keys)
            {
                List<string> succs = successors[uid];
                if (succs.Contains(succuid))
                {
                    succs.Remove(succuid);
                }
            }
        }

        //Find chains, print

        private void findChains(ToolUtils toolUtils)
        {

            // Each round starts a walk from a node that no earlier walk reached, so separate
            // groups of cycles are all covered. The ToolUtils buffer serves as a work list of line
            // pairs, a UID followed by the chain leading to it; seeding it with "0" and "/" starts
            // the walk at the synthetic root.
            while (attachToFirstUnprocessed())
            {
                UpdateProgress(-1, "Found an unprocessed chain, creating a job . . ." + Environment.NewLine);
                toolUtils.bufferedWriteLine("0");
                toolUtils.bufferedWriteLine("/");
                totalPaths++;

                UpdateProgress(-1, "Traversing paths . . ." + Environment.NewLine);

                // Reads pairs until bufferedReadLine returns null, while surf writes further pairs
                // to the same buffer.
                String checkPath = toolUtils.bufferedReadLine();
                while (checkPath != null)
                {
                    numPathsChecked++;
                    String checkList = toolUtils.bufferedReadLine();
                    surf(checkPath, checkList, toolUtils);
                    checkPath = toolUtils.bufferedReadLine();
                    UpdateProgress(-1, "");
                }
            }
        }

        /// <summary>
        /// Picks the first successors key not yet processed and points the root "0" at it alone.
        /// erasePred("0") first drops the previous walk's link, so only the current start has "0"
        /// as a predecessor, and that extra predecessor makes surf stop its run at the start node.
        /// Returns false once every key, including "0" after the first walk, is processed.
        /// </summary>
        private bool attachToFirstUnprocessed()
        {
            if(processed == null)
            {
                processed = new List<string>();
            }
            bool found = false;
            foreach (string uid in successors.Keys)
            {
                if (!(processed.Contains(uid)))
                {
                    firstSuccessor = uid;
                    found = true;
                    break;
                }
            }
            if (!found)
                return false;
            successors["0"] = new List<string> { firstSuccessor };
            erasePred("0");
            predecessors[firstSuccessor].Add("0");
            return true;
        }

        /// <summary>
        /// Visits one queued node and marks it processed. If its UID already appears in the chain,
        /// the chain closes a cycle and is recorded instead of extended. Otherwise the UID is
        /// appended, a run of nodes with one successor and one predecessor each is followed without
        /// queuing, and each successor of the last node is queued with the chain. E.g. surf("0",
        /// "/") builds "/0/"; the start node has at least two predecessors, so the run stops at
        /// once and it is queued with "/0/".
        /// </summary>
        private void surf(string uid, string chain, ToolUtils toolUtils)
        {
            processed.Add(uid);
            // Matching "/uid/" with both slashes keeps UID 1 from matching inside "/12/".
            if (chain.Contains("/" + uid + "/"))
            {
                // The repeated UID is appended so the stored chain starts and ends with it.
                chain += uid.ToString(CultureInfo.CurrentCulture) + '/';
                string trimmedChain = trim(chain, uid);
                _thePaths.Add(trimmedChain);
                UpdateProgress(-1, "Found: " + trimmedChain + System.Environment.NewLine);
                return;
            }
            chain += uid.ToString(CultureInfo.CurrentCulture) + '/';
            List<string> succs = successors[uid];
            while (succs != null && succs.Count == 1)
            {
                uid = succs[0];
                // A node with several predecessors can be reached by other paths or close a cycle,
                // so the run stops and it is queued instead; succs still holds the list that
                // contains it.
                if (predecessors[uid].Count != 1)
                    break;
                chain += uid + '/';
                succs = successors[uid];
                processed.Add(uid);
            }
            if (succs != null)
            {
                foreach (string s in succs)
                {
                    toolUtils.bufferedWriteLine(s);
                    toolUtils.bufferedWriteLine(chain);
                    totalPaths++;
                }
            }
        }

        /// <summary>
        /// Returns the part of list from the first "/uid/" onward, or list unchanged if it is
        /// absent; e.g. trim("/0/5/7/5/", "5") returns "/5/7/5/".
        /// </summary>
        public string trim(string list, string uid)
        {
            string idstr = '/' + uid + '/';
            int pos = list.IndexOf(idstr);
            if (pos < 0)
            {
                return list;
            }
            return list.Substring(pos);
        }

        // HTML File Output

        private string buildReport()
        {
            // Builds an XHTML page listing each chain as a table of its tasks, writes it through
            // writeFile and returns the file path or an empty string. The script defines printPage
            // and copy_to_clipboard, which the Print and Copy buttons invoke.
            StringBuilder sb = new StringBuilder();
            string datetime = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            sb.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            sb.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
            sb.AppendLine("<title>Belrovel Project Analyzer - Circular Dependency Checker</title>");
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
            sb.AppendLine(".twoColElsLtHdr #container { width: 43em; background: #FFFFFF; margin: 0 auto; border: 1px solid #000000; text-align: left;} ");
            sb.AppendLine(".twoColElsLtHdr #header { background: #DDDDDD; padding: 0 10px; } ");
            sb.AppendLine(".twoColElsLtHdr #header h1 { margin: 0; padding: 10px 0; }");
            sb.AppendLine(".twoColElsLtHdr #mainContent {margin: 0 1em 0 1em; } ");
            sb.AppendLine("--> ");
            sb.AppendLine("</style>");
            // Mark of the Web comment, so the browser control treats the local file as
            // internet-zone content and lets its script run.
            sb.AppendLine("<!-- saved from url=(0014)about:internet -->");
            sb.AppendLine("</head>");
            sb.AppendLine("<body class=\"twoColElsLtHdr\">");
            sb.AppendLine("<div id=\"container\">");
            sb.AppendLine(" <div id=\"header\"><h1>Circular Dependency Checker</h1></div>");
            sb.AppendLine("<div id=\"mainContent\">");

            sb.AppendLine("<h2>Results</h2>");
            sb.AppendLine("<p>Date: <strong>" + System.Net.WebUtility.HtmlEncode(datetime) + "</strong><br />Project File: <strong>" + System.Net.WebUtility.HtmlEncode(project.Name) + "</strong></p>");
            sb.AppendLine("<p>Chains Found: <strong>" + _thePaths.Count + "</strong></p>");

            int cnt = 1;

            // Returns tasks in this chain
            Dictionary<string, Task> tasks;
            char[] delim = { '/' };
            string[] ids;
            Task thisTask;

            foreach (string path in _thePaths)
            {
                tasks = getTaskDictFromPath(path);
                // A chain "/5/7/5/" splits to 5, 7, 5; the count shown is Length minus 1 because
                // the closing UID repeats the first, so this chain shows 2 tasks and a three-row
                // table.
                ids = path.Split(delim,  StringSplitOptions.RemoveEmptyEntries);

                if (ids.Length > 0)
                {
                    // The link's data URI carries the raw chain; WebBrowserResults_Navigating
                    // catches it and filters Project to those tasks instead of navigating.
                    sb.AppendLine("<p><strong>Chain #" + (cnt++) +
                                  ":</strong>  <a href=\"data:text/html;charset=utf-8," + path + "\">" +
                                  (ids.Length - 1) + " tasks</a></p>");
                }
                else
                {
                    sb.AppendLine("<p><strong>Chain #" + (cnt++) + ":</strong>" + (ids.Length - 1) + " tasks</p>");                    
                }

                sb.AppendLine("<table width=\"95%\" border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                sb.AppendLine("<tr>");
                sb.AppendLine("<td><strong>Project</strong></td>");
                sb.AppendLine("<td><strong>ID</strong></td>");
                sb.AppendLine("<td><strong>UID</strong></td>");
                sb.AppendLine("<td><strong>Name</strong></td>");
                sb.AppendLine("</tr>");
                foreach (string id in ids)
                {
                    // Each UID of the chain is looked up in the dictionary from
                    // getTaskDictFromPath, which holds only non-subproject tasks of this project.
                    thisTask = tasks[id];
                    sb.AppendLine("<tr>");
                    sb.AppendLine("<td>" + System.Net.WebUtility.HtmlEncode(thisTask.Project) + "</td>");
                    sb.AppendLine("<td>" + thisTask.ID + "</td>");
                    sb.AppendLine("<td>" + thisTask.UniqueID + "</td>");
                    sb.AppendLine("<td>" + System.Net.WebUtility.HtmlEncode(thisTask.Name) + "</td>");
                    sb.AppendLine("</tr>");
                }
                sb.AppendLine("</table>");

            }
            sb.AppendLine("<br/>");

            sb.AppendLine("</div>");
            sb.AppendLine("</div>");
            sb.AppendLine("</BODY>");
            sb.AppendLine("</HTML>");

            return writeFile(sb.ToString(), this.appDataFolder, this.appName);
        }

        /// <summary>
        /// Scans every task of the project, skipping null entries and subproject rows, and keys by
        /// UniqueID string each task whose "/uid/" appears in the path.
        /// </summary>
        private Dictionary<string, Task> getTaskDictFromPath(string path)
        {
            Dictionary<string, Task> tasks = new Dictionary<string, Task>();
            foreach (Task t in project.Tasks)
            {
                if (t != null)
                {
                    if (t.Subproject.Length > 0)
                        continue;
                    string arcstr = '/' + t.UniqueID.ToString() + '/';
                    int pos = path.IndexOf(arcstr);
                    if (pos >= 0)
                    {
                        tasks.Add(t.UniqueID.ToString(), t);
                    }
                }
            }
            return tasks;
        }

        /// <summary>
        /// Overwrites dependencies.html in appDataFolder and returns its full path. If opening or
        /// writing fails, shows a message titled with appTitle and returns an empty string; once
        /// opened, the writer is closed in every case.
        /// </summary>
        private static string writeFile(string html, string appDataFolder, string appTitle)
        {
            string fname = appDataFolder + "\\" + "dependencies.html";
            StreamWriter file;
            // delete existing file and create a new one
            try
            {
                file = new StreamWriter(fname);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not create or open the circular dependency results file.", appTitle);
                return "";
            }

            try
            {
                file.WriteLine(html);
            }
            catch (Exception)
            {
                MessageBox.Show("Could not write to the circular dependency results file.", appTitle);
                return "";
            }
            finally
            {
                file.Close();
            }

            return fname;
        }


        /// <summary>
        /// Marks every task whose UID appears in the chain path and clears the mark on the rest,
        /// then applies the marked-task filter. Calculation is turned off during the loop and
        /// turned back on in finally only if it was automatic before. Tasks whose Project value
        /// starts with "&lt;&gt;\" keep their mark; tasks raising a COM error are listed in an
        /// ErrorMarkingForm dialog before filtering.
        /// </summary>
        private void filter(string path)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            List<ErrorTasks> missingTasks = new List<ErrorTasks>();
            PjCalculation calcMode = project.Application.Calculation;
            try
            {
                project.Application.OptionsCalculation(false, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                foreach (Task t in project.Tasks)
                {
                    if (t != null)
                    {
                        if (t.Subproject.Length > 0)
                            continue;
                        try
                        {
                            string arcstr = '/' + t.UniqueID.ToString() + '/';
                            int pos = path.IndexOf(arcstr);
                            if (pos >= 0)
                            {
                                t.Marked = true;
                            }
                            else if(t.Project.Substring(0,3) != "<>\\")
                            {
                                t.Marked = false;
                            }
                        }
                        catch (COMException)
                        {
                            missingTasks.Add(new ErrorTasks(t.UniqueID, t.Project, t.Name));
                        }
                    }
                }
            }
            finally
            {
                if(calcMode == PjCalculation.pjAutomatic)
                {
                    project.Application.OptionsCalculation(true, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                }
            }

            if(missingTasks.Count > 0)
            {
                ErrorMarkingForm emf = new ErrorMarkingForm(missingTasks);
                emf.ShowDialog();
            }

            RunMarkedTaskFilter();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Tries to apply the filter by name; if that throws, applies the Gantt Chart view, logging
        /// any error from it. Then creates the filter, with Marked equals 1 as its test, when it
        /// does not exist, and applies it again.
        /// </summary>
        private void RunMarkedTaskFilter()
        {
            string filterName = "GALDEVIO: Marked Tasks";
            try
            {
                project.Application.FilterApply(filterName, false, "", "");
            }
            catch (Exception)
            {
                try
                {
                    project.Application.ViewApply("&Gantt Chart", missing, missing);
                }
                catch (Exception ex)
                {
                    log.WriteLogLine(LogType.Error, "Exception in ViewApply");
                    log.WriteLogLine(LogType.Error, ex.Message);
                    log.WriteLogLine(LogType.Error, ex.StackTrace);
                }
            }
            if (!ProjectUtils.FilterExists(project.Application, filterName))
            {
                project.Application.FilterEdit(filterName, true, true, true, false, "", "Marked", "", "equals", 1, "And", false, false);
            }
            project.Application.FilterApply(filterName, false, "", "");
        }


        #endregion

        /// <summary>
        /// Opens the local help page; any failure is only logged.
        /// </summary>
        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string localHelpPath = Win32Helper.GetLocalPath(@"help\tools\dependency\default.htm");
                System.Windows.Forms.Help.ShowHelp(null, localHelpPath);
            }
            catch (Exception ex)
            {
                log.WriteLogLine(LogType.Error, "Exception in ButtonHelp_Click");
                log.WriteLogLine(LogType.Error, ex.Message);
                log.WriteLogLine(LogType.Error, ex.StackTrace);
            }
        }

        /// <summary>
        /// Allows only data URIs and .html addresses, which lets the report file itself load. A
        /// data URI is a chain link from buildReport: dropping the 29 characters of its
        /// "data:text/html;charset=utf-8," prefix gives the chain, which goes to filter, and
        /// navigation is then cancelled so the report stays shown.
        /// </summary>
        private void WebBrowserResults_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            Uri parsedUri = e.Uri;
            string navigateTo = parsedUri.OriginalString;
            if (!navigateTo.StartsWith("data") && !navigateTo.EndsWith(".html"))
            {
                e.Cancel = true;
            }
            if (!navigateTo.StartsWith("data"))
            {
                return;
            }
            string path = navigateTo.Substring(29); // strip off data:text/html;charset=utf-8,
            filter(path);
            e.Cancel = true;
        }

        /// <summary>
        /// Calls the report script's printPage; the button is enabled only after a successful check
        /// has loaded a report.
        /// </summary>
        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserResults.InvokeScript("printPage");
        }

        private void buttonCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserResults.InvokeScript("copy_to_clipboard");
        }

        /// <summary>
        /// Returns without reporting while no worker exists; every percentage, including -1, is
        /// passed on unchanged.
        /// </summary>
        private void UpdateProgress(int progress, string progressText)
        {
            if(backgroundWorker != null)
                backgroundWorker.ReportProgress(progress, progressText);
        }

        /// <summary>
        /// Replaces the saved CircularMRU list with the control's current history and saves the
        /// settings.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Properties.Settings.Default.CircularMRU.Clear();
            foreach (string s in fileHistoryControl.FileNameHistory)
            {
                Properties.Settings.Default.CircularMRU.Add(s);
            }
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Enables Begin only when the selected path is non-empty and names an existing file.
        /// </summary>
        private void fileHistoryControl_FileSelectionChanged(object sender, RoutedEventArgs e)
        {
            buttonBeginCheck.IsEnabled = false;
            if(!String.IsNullOrEmpty(fileHistoryControl.SelectedFile))
            {
                buttonBeginCheck.IsEnabled = System.IO.File.Exists(fileHistoryControl.SelectedFile);
            }
        }
    }
}
