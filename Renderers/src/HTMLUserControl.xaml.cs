using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using mshtml;
using GALDEVIOInternal;
using System.Windows.Navigation;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Windows;

namespace Renderers
{
    /// <summary>
    /// This is a hidden control that allows us to generate HTML files via the WebBrowser control. Once generated, you can 
    /// launch a browser.
    /// </summary>
    public partial class HTMLUserControl : Window
    {
        /// <summary>
        /// Gets or sets any error messages
        /// </summary>
        public string LastError { get; set; }

        /// <summary>
        /// The data we'll use to render the report from
        /// </summary>
        private ReportOutput reportOutput;
        private string templateFile;                                // which template file do we use to generate the HTML file?
        private string outputDirectory;                             // where do we put the generated HTML file?
        private List<string> accompanyingFiles;                     // Files that we might need to add like css
        private WebBrowser browser;                                 // browser control that we will use to load the .html files
        private ManualResetEvent htmlParseDone = null;             // used for synchronizing
        private ManualResetEvent htmlLoadDone = null;               // synchronization
        string outputFile = "";                                     // name of output file we've generated
        string key = "";                                            // key for which filtered version this is for
        bool createTaskSheet = false;                               // do we create a worksheet with relevant tasks?
        Dictionary<string, List<TaskInformation>> sheetInformation = new Dictionary<string, List<TaskInformation>>();       // used when creating sheet
        Dictionary<string, string> sheetNames = new Dictionary<string, string>();       // used when creating sheet

        /// <summary>
        /// Creates a new instance and initializes the values
        /// </summary>
        public HTMLUserControl()
        {
            LastError = "";
            InitializeComponent();
        }

        /// <summary>
        /// Creates a bunch of HTML files that can be launched in browsers based on the parameters. This is actually 
        /// the starting point of the output report
        /// </summary>
        /// <param name="reportOutput">List of PAC output data</param>
        /// <param name="templateFile">Our template file</param>
        /// <param name="outputDirectory">Where the generated files go</param>
        /// <param name="accompanyingFiles">Additional files that we need (css files, etc.)</param>
        /// <returns>List of output definitions that we create</returns>
        public List<OutputDefinition> GenerateHTMLFiles(ReportOutput reportOutput, string templateFile, 
            string outputDirectory, List<string> accompanyingFiles, bool createTaskSheet)
        {
            List<OutputDefinition> outputDefinitions = new List<OutputDefinition>();

            try
            {
                this.reportOutput = reportOutput;
                this.templateFile = templateFile;
                this.outputDirectory = outputDirectory;
                this.accompanyingFiles = accompanyingFiles;
                this.createTaskSheet = createTaskSheet;

                // comparison doesn't show key, but other reports show the key (filtered version)
                if (reportOutput.ReportTypeId != ReportTypeIds.ComparisonId)
                {
                    // A comparison report covers all schedules at once, so it is rendered a single
                    // time with a null key; every other report type gets one file per filtered
                    // version key.
                    foreach (string key in reportOutput.ProjectKeys)
                    {
                        outputDefinitions.AddRange(RunReport(key));
                        // A failed key ends the run, as LastError would end every later one.
                        if (!string.IsNullOrEmpty(LastError))
                            break;
                    }
                }
                else
                {
                    outputDefinitions.AddRange(RunReport(null));
                }
            }
            catch (Exception e)
            {
                // htmlParseDone is only assigned inside RunReport, so if the failure happens
                // before the first RunReport call this Set itself throws a NullReferenceException
                // out of the catch block.
                htmlParseDone.Set();
                LastError = e.Message;
            }

            return outputDefinitions;
        }

        /// <summary>
        /// Generates a single HTML file
        /// </summary>
        /// <param name="key">Filtered version key or null for comparisons</param>
        /// <returns></returns>
        private List<OutputDefinition> RunReport(string key)
        {
            List<OutputDefinition> outputDefinitions = new List<OutputDefinition>();
            // The key is stored in a field because the generators read it later from the browser's
            // LoadCompleted handler rather than receiving it as a parameter.
            this.key = key;
            // Cleared per key, so the wait below only stops on this key's file.
            outputFile = "";

            // the previous key's browser and wait handles are released before new ones are made
            if (this.browser != null)
            {
                stackPanelBrowser.Children.Remove(this.browser);
                this.browser.Dispose();
                htmlLoadDone.Dispose();
                htmlParseDone.Dispose();
            }

            // create synchronization for the load of the browser and navigation
            htmlLoadDone = new ManualResetEvent(false);
            // Both events are recreated for every key, so a signal left over from the previous
            // report cannot release this one early.
            htmlParseDone = new ManualResetEvent(false);

            // create the browser and keep the window hidden
            this.browser = new WebBrowser();
            this.Visibility = System.Windows.Visibility.Hidden;

            // setup the events that we process and begin navigation
            browser.LoadCompleted += new LoadCompletedEventHandler(browser_LoadCompleted);
            // Initialized must be hooked before the browser is added to the panel, because adding
            // it is what raises the event that sets htmlLoadDone; hooking it afterwards would
            // leave the WaitOne below blocked forever.
            browser.Initialized += new EventHandler(browser_Initialized);
            browser.Navigating += new NavigatingCancelEventHandler(browser_Navigating);
            stackPanelBrowser.Children.Add(this.browser);
            // Blocks until browser_Initialized runs; navigation is only started once the control
            // is initialized.
            htmlLoadDone.WaitOne();

            // begin the loading of the template file
            Uri uri = new Uri(templateFile, UriKind.Absolute);
            browser.Navigate(uri);
            bool processingDone = false;            // are we done outputting a report

            // determine the display name of our filtered version for output
            string displayName = "";
            if (string.IsNullOrEmpty(key))
            {
                // With a null or empty key this is a comparison, so the display name is built from
                // all project keys instead of a single file name.
                displayName = RendererCommon.GetDisplayNames(reportOutput.ProjectKeys);
            }
            else
            {
                displayName = Path.GetFileNameWithoutExtension(key);
            }

            // wait for the document to complete loading, If not done in 10s, we give up
            for (int i = 0; i < 10; i++)
            {
                // DoEvents pumps the message queue on this same thread; without it the browser's
                // LoadCompleted, which writes outputFile, could not run while this loop is
                // sleeping.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(1000); // 1000ms = 1 sec

                // if we complete, update the status and move on
                if (!string.IsNullOrEmpty(outputFile))
                {
                    processingDone = true;
                    outputDefinitions.Add(new OutputDefinition()
                    {
                        OutputFileName = outputFile,
                        HasOutputDisplay = false,
                        InputName = key,
                        HasOutputFile = true,
                        DisplayName = displayName
                    });
                    break;
                }

                // if the host crashed, we are done and need to change this output definition
                if (!string.IsNullOrEmpty(LastError))
                {
                    // A failed report still yields a definition, with an empty file name, so the
                    // caller gets one entry per key either way.
                    outputDefinitions.Add(new OutputDefinition()
                    {
                        OutputFileName = "",
                        HasOutputDisplay = false,
                        InputName = key,
                        HasOutputFile = true,
                        DisplayName = displayName
                    });
                    processingDone = true;
                    break;
                }
            }

            // this can happen for comparisons - for some reason, the browser never navigates for comparison reports
            // I think it might be because on comparisons, we change the output file (so the HTML content is different)
            // The LoadCompleted is never fired in that case, so we need to do our work ourselves.
            if (!processingDone)
            {
                // Renders synchronously from whatever document the browser holds at this point; if
                // navigation has not finished the generators work on an incomplete document.
                HandleReportOutput();
                outputDefinitions.Add(new OutputDefinition()
                {
                    OutputFileName = outputFile,
                    HasOutputDisplay = false,
                    InputName = key,
                    HasOutputFile = true,
                    DisplayName = displayName
                });
            }

            return outputDefinitions;
        }

        /// <summary>
        /// About to begin navigating
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {

        }

        /// <summary>
        /// Called when the initial web page is loading. This is where we do all of our work.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            HandleReportOutput();
        }

        /// <summary>
        /// write out the file
        /// </summary>
        private void HandleReportOutput()
        {
            try
            {
                // The document is read through MSHTML so that placeholders can be replaced through
                // the live DOM before the markup is taken back out.
                HTMLDocument doc = browser.Document as HTMLDocument;

                // verify that our report type is supported and set the HTML generator to use
                if (!ReportTypeIds.ReportType.ContainsKey(reportOutput.ReportTypeId))
                {
                    LastError = "Unsupported report type of ID: " + reportOutput.ReportTypeId;
                    return;
                }

                InternalReportType internalReportType = ReportTypeIds.ReportType[reportOutput.ReportTypeId];
                // The task sheet maps are cleared on every call so that links created for the
                // previous key do not produce tables in this key's file.
                this.sheetInformation.Clear();
                this.sheetNames.Clear();

                switch (internalReportType)
                {
                    case InternalReportType.SimpleList:
                        GenerateSimpleReport(doc);
                        // Task tables are generated after the report body because each generator
                        // fills sheetInformation while it replaces placeholders.
                        GenerateTaskSheets(doc);
                        break;

                    case InternalReportType.Matrix:
                        GenerateMatrixReport(doc);
                        GenerateTaskSheets(doc);
                        break;

                    case InternalReportType.Comparison:
                        GenerateComparisonReport(doc);
                        GenerateTaskSheets(doc);
                        break;
                }

                // Write out the file contents for the document retrieved
                string documentText = CleanHTML(doc.documentElement.innerHTML);
                // A unique name is derived from the template inside the output directory, so
                // earlier reports in the same folder are not overwritten.
                outputFile = RendererCommon.GenerateUniqueFileName(templateFile, outputDirectory, "");
                File.WriteAllText(outputFile, documentText);

                // write out any accompanying files (css, etc.)
                if (accompanyingFiles != null)
                {
                    foreach (string accompanyingFile in accompanyingFiles)
                    {
                        string outputAccompanyingFile = Path.Combine(outputDirectory, Path.GetFileName(accompanyingFile));
                        // Accompanying files keep their own file names and overwrite existing
                        // copies so the report's relative links to them resolve.
                        File.Copy(accompanyingFile, outputAccompanyingFile, true);
                    }
                }
            }
            catch (Exception e)
            {
                LastError = e.Message + Environment.NewLine + e.StackTrace;
            }
            finally
            {
                // Signalled on every exit path, including the unsupported report type return, so
                // anything waiting on the parse sees completion.
                htmlParseDone.Set();
            }
        }

        /// <summary>
        /// Some output cleanup that the WebBrowser does wrong, that we need to fix
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private string CleanHTML(string document)
        {
            string retVal = document;

            // there is an embedded 'file://' according to the WebBrowser, which is wrong, so get rid of it.
            int offset = retVal.IndexOf("file://");
            while (offset != -1)
            {
                // find the next pound sign and remove that and everything before it
                // the browser re-writes the template file and inserts a bad character, we need to strip it individually
                // because we can't expect all the overwrites do be done the same (template writers include different sections)
                int poundIndex = retVal.IndexOf("#", offset + 1);
                if (poundIndex != -1)
                {
                    retVal = retVal.Remove(offset, poundIndex - offset);
                    // The search restarts at the same offset because the removal shifted the
                    // remaining text left to that position.
                    offset = retVal.IndexOf("file://", offset);
                }
                else
                {
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Generate a task report for a given review scoring criteria
        /// Output will look like:
        ///     {taskSheet} - will generate a complete report of all tasks
        ///     {taskSheetId:###} - generates tasks 
        /// </summary>
        /// <param name="doc">Our document we created (may not be complete document at this point)</param>
        private void GenerateTaskSheets(HTMLDocument doc)
        {
            // Each entry becomes a table appended at the end of the body, in the dictionary's
            // enumeration order.
            if (sheetInformation != null && sheetInformation.Count > 0)
            {
                List<TaskInformation> tasks;
                foreach(string tableAnchorName in sheetInformation.Keys)
                {
                    tasks = sheetInformation[tableAnchorName];
                    GenerateTaskTable(doc, tableAnchorName, tasks);
                }
            }
        }

        /// <summary>
        /// When a user clicks on a specific cell for a scoring matrix, we generate tasks
        /// matching that criteria
        /// </summary>
        /// <param name="doc">our browser document</param>
        /// <param name="tableName">name we look for table by</param>
        /// <param name="tasks">task information to produce</param>
        private void GenerateTaskTable(HTMLDocument doc, string tableAnchorName, List<TaskInformation> tasks)
        {
            // create a table and the anchorName element
            IHTMLElement anchorName = doc.createElement(@"<a name=""" + tableAnchorName + @""">");
            IHTMLElement header = doc.createElement("<h2>");
            // sheetNames is filled alongside sheetInformation with the same key, so this lookup
            // only fails if one is written without the other.
            header.innerText = sheetNames[tableAnchorName];

            HTMLBody body = doc.body as HTMLBody;
            body.appendChild(anchorName as IHTMLDOMNode);
            body.appendChild(header as IHTMLDOMNode);
            HTMLTable tasksTable = doc.createElement("table") as HTMLTable;

            // Generate Header Row
            HTMLTableRow headerRow = doc.createElement("tr") as HTMLTableRow;
            headerRow.className = "InfoHeader";
            headerRow.appendChild(GenerateHeaderCell(doc, "Unique ID") as IHTMLDOMNode);
            headerRow.appendChild(GenerateHeaderCell(doc, "Name") as IHTMLDOMNode);
            headerRow.appendChild(GenerateHeaderCell(doc, "Duration") as IHTMLDOMNode);
            headerRow.appendChild(GenerateHeaderCell(doc, "Start Date") as IHTMLDOMNode);
            headerRow.appendChild(GenerateHeaderCell(doc, "Finish Date") as IHTMLDOMNode);
            headerRow.appendChild(GenerateHeaderCell(doc, "Predecessors") as IHTMLDOMNode);
            headerRow.appendChild(GenerateHeaderCell(doc, "Resource Names") as IHTMLDOMNode);
            tasksTable.appendChild(headerRow as IHTMLDOMNode);

            int i = 0;
            HTMLTableRow tasksTableRow;
            foreach (TaskInformation task in tasks)
            {
                tasksTableRow = doc.createElement("tr") as HTMLTableRow;
                tasksTable.appendChild(tasksTableRow as IHTMLDOMNode);
                // Rows alternate between the "even" and "odd" classes starting with "even" for the
                // first task, for striping in the stylesheet.
                tasksTableRow.className = i.Even() ? "even" : "odd";

                // container tasks could have ################# and then filterindex after
                string displayUniqueId = task.UniqueIdentifier;
                // Identifiers may carry a "|" suffix; only the part before it is shown, so
                // "1234|2" displays as "1234".
                int index = task.UniqueIdentifier.IndexOf("|");
                if (index != -1)
                {
                    displayUniqueId = displayUniqueId.Substring(0, index);
                }

                // Add the status, id, and name information
                tasksTableRow.appendChild(GenerateTaskCellItem(doc, displayUniqueId) as IHTMLDOMNode);
                tasksTableRow.appendChild(GenerateTaskCellItem(doc, task.TaskName) as IHTMLDOMNode);
                tasksTableRow.appendChild(GenerateTaskCellItem(doc, task.Duration.ToString()) as IHTMLDOMNode);
                tasksTableRow.appendChild(GenerateTaskCellItem(doc, task.StartDate.ToShortDateString()) as IHTMLDOMNode);
                tasksTableRow.appendChild(GenerateTaskCellItem(doc, task.FinishDate.ToShortDateString()) as IHTMLDOMNode);
                tasksTableRow.appendChild(GenerateTaskCellItem(doc, task.Predecessors) as IHTMLDOMNode);
                tasksTableRow.appendChild(GenerateTaskCellItem(doc, task.ResourceNames) as IHTMLDOMNode);
                i++;
            }

            body.appendChild(tasksTable as IHTMLDOMNode);
        }

        /// <summary>
        /// Generate a header cell for a specific cell
        /// </summary>
        /// <param name="doc">the HTMLDoc</param>
        /// <param name="name">Header Name</param>
        /// <returns></returns>
        private IHTMLElement GenerateHeaderCell(HTMLDocument doc, string name)
        {
            IHTMLElement thead = doc.createElement("th");
            thead.innerText = name;
            return thead;
        }

        /// <summary>
        /// Inserts a specific task cell item 
        /// </summary>
        /// <param name="name">cell name</param>
        /// <returns></returns>
        private HTMLTableCell GenerateTaskCellItem(HTMLDocument doc, string name)
        {
            HTMLTableCell cell = doc.createElement("td") as HTMLTableCell;
            cell.innerText = name;
            return cell;
        }

        /// <summary>
        /// Generates a single item for a given report type line. This will look like the following in the file
        ///     {displayType:fieldType} - display item (name, description, etc.)
        /// </summary>
        /// <param name="doc">our HTML document being manipulated</param>
        /// <returns></returns>
        private bool GenerateMatrixReport(HTMLDocument doc)
        {
            bool success = true;
            HTMLBody body = doc.body as HTMLBody;
            // The rows are taken once before any table is inserted, so the matrix table created
            // below is not walked by this loop.
            IHTMLElementCollection trs = body.getElementsByTagName("tr");
            HTMLTable table = null;
            char[] trim = new char[] { '{', '}' };

            try
            {
                foreach (IHTMLElement tr in trs)
                {
                    if (tr is HTMLTableRow)
                    {
                        HTMLTableRow row = tr as HTMLTableRow;
                        if (row != null && row.cells != null && row.cells.length > 0)
                        {
                            foreach(IHTMLElement td in row.cells)
                            {
                                if (td is HTMLTableCell)
                                {
                                    HTMLTableCell cell = td as HTMLTableCell;
                                    if (!string.IsNullOrEmpty(cell.innerText) && cell.innerText.StartsWith("{") && cell.innerText.EndsWith("}"))
                                    {
                                        // strip out the fieldname and the fieldtype, then do the searches
                                        string fieldName = cell.innerText.Trim(trim).ToLower();

                                        if (fieldName == "scoringmatrix")
                                        {
                                            cell.innerText = "";
                                            // Items with a positive column number form the columns
                                            // and items with a positive row number form the rows;
                                            // an item with both is used on both axes, and one with
                                            // neither is skipped.
                                            List<ReportOutputItem> columnOutputItems = reportOutput.OutputItems.Where(p => p.ColumnNumber > 0).OrderBy(p => p.ColumnNumber).ToList();
                                            List<ReportOutputItem> rowOutputItems = reportOutput.OutputItems.Where(p => p.RowNumber > 0).OrderBy(p => p.RowNumber).ToList();

                                            // generate the matrix header inside the first cell
                                            table = doc.createElement("table") as HTMLTable;
                                            cell.appendChild(table as IHTMLDOMNode);

                                            var header = doc.createElement("tr") as HTMLTableRow;

                                            // The empty first header cell sits above the column of
                                            // row criteria names.
                                            var firstCell = doc.createElement("td") as HTMLTableCell;
                                            header.appendChild(firstCell as IHTMLDOMNode);

                                            foreach (ReportOutputItem columnOutputItem in columnOutputItems)
                                            {
                                                var th = doc.createElement("td") as HTMLTableCell;
                                                header.appendChild(th as IHTMLDOMNode);

                                                // Criteria names go in through innerHTML, so any
                                                // markup in a name is parsed rather than shown as
                                                // text.
                                                th.innerHTML = columnOutputItem.Criteria.Name;
                                            }
                                            table.appendChild(header as IHTMLDOMNode);

                                            foreach (ReportOutputItem rowOutputItem in rowOutputItems)
                                            {
                                                var newRow = doc.createElement("tr") as IHTMLDOMNode;

                                                var nameNode = doc.createElement("td") as IHTMLDOMNode;
                                                newRow.appendChild(nameNode);
                                                var nameCell = nameNode as HTMLTableCell;

                                                nameCell.innerHTML = rowOutputItem.Criteria.Name;

                                                foreach (ReportOutputItem columnOutputItem in columnOutputItems)
                                                {
                                                    var valueNode = doc.createElement("td") as IHTMLDOMNode;
                                                    newRow.appendChild(valueNode);
                                                    var valueCell = valueNode as HTMLTableCell;

                                                    // One-to-one Review & Resource
                                                    var matchedIds = rowOutputItem.Score[key].MatchedIds;
                                                    // The cell count is the number of ids matched by
                                                    // both the row and the column criteria.
                                                    var intersectingMatchedIds = matchedIds.Where(v => columnOutputItem.Score[key].MatchedIds.Contains(v)).ToList();

                                                    // create a task output window and link it if we generate a work sheet
                                                    if (createTaskSheet && columnOutputItem.Score[key].Raw > 0 && intersectingMatchedIds.Count > 0)
                                                    {
                                                        // The linked table lists tasks matched by both
                                                        // criteria, joined on unique identifier and keeping
                                                        // the row's task objects.
                                                        var taskInformation = rowOutputItem.Score[key].MatchedTasks.Join(columnOutputItem.Score[key].MatchedTasks,
                                                        t => t.UniqueIdentifier,
                                                        o => o.UniqueIdentifier,
                                                        (t, o) => t).ToList();

                                                        // A new GUID names each sheet so that anchors never
                                                        // collide within one document.
                                                        string sheetName = Guid.NewGuid().ToString();
                                                        sheetInformation.Add(sheetName, taskInformation);
                                                        sheetNames.Add(sheetName, rowOutputItem.Criteria.Name);

                                                        valueCell.innerHTML = @"<a href=""#" + sheetName + @""">" + intersectingMatchedIds.Count.ToString() + "</a>";
                                                    }
                                                    else
                                                    {
                                                        valueCell.innerHTML = intersectingMatchedIds.Count.ToString();
                                                    }
                                                }

                                                table.appendChild(newRow);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LastError = e.Message + Environment.NewLine + e.StackTrace;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Generates a single item for a given report type line. This will look like the following in the file
        ///     {displayType:fieldType} - display item (name, description, etc.)
        /// </summary>
        /// <param name="doc">our HTML document being manipulated</param>
        /// <returns></returns>
        private bool GenerateComparisonReport(HTMLDocument doc)
        {
            bool success = true;
            HTMLBody body = doc.body as HTMLBody;
            IHTMLElementCollection trs = body.getElementsByTagName("tr");
            char[] trim = new char[] { '{', '}' };
            HTMLTable table = null;

            try
            {
                foreach (IHTMLElement tr in trs)
                {
                    if (tr is HTMLTableRow)
                    {
                        HTMLTableRow row = tr as HTMLTableRow;
                        if (row != null && row.cells != null && row.cells.length > 0)
                        {
                            foreach (IHTMLElement td in row.cells)
                            {
                                if (td is HTMLTableCell)
                                {
                                    HTMLTableCell cell = td as HTMLTableCell;
                                    if (!string.IsNullOrEmpty(cell.innerText) && cell.innerText.StartsWith("{") && cell.innerText.EndsWith("}"))
                                    {
                                        // strip out the fieldname and the fieldtype, then do the searches
                                        string fieldName = cell.innerText.Trim(trim).ToLower();

                                        if (fieldName == "scoringmatrix")
                                        {
                                            cell.innerText = "";
                                            table = doc.createElement("table") as HTMLTable;
                                            cell.appendChild(table as IHTMLDOMNode);

                                            var header = doc.createElement("tr") as HTMLTableRow;

                                            var firstCell = doc.createElement("td") as HTMLTableCell;
                                            header.appendChild(firstCell as IHTMLDOMNode);

                                            var columns = new List<string>();

                                            // The column set comes from the first output item's
                                            // projects, so an empty OutputItems list throws here,
                                            // and every other item must hold the same project keys
                                            // or the lookup below throws.
                                            foreach (string column in reportOutput.OutputItems[0].FullScoresByProject.Keys)
                                            {
                                                columns.Add(column);
                                            }

                                            foreach (string column in columns)
                                            {
                                                var th = doc.createElement("td") as HTMLTableCell;
                                                header.appendChild(th as IHTMLDOMNode);

                                                // Project keys are paths; only the file name is
                                                // shown as the column heading.
                                                th.innerHTML = Path.GetFileName(column);
                                            }

                                            table.appendChild(header as IHTMLDOMNode);

                                            foreach (ReportOutputItem scoringCriteria in reportOutput.OutputItems)
                                            {
                                                var newRow = doc.createElement("tr") as IHTMLDOMNode;

                                                var nameNode = doc.createElement("td") as IHTMLDOMNode;
                                                newRow.appendChild(nameNode);
                                                var nameCell = nameNode as HTMLTableCell;

                                                nameCell.innerHTML = scoringCriteria.Criteria.Name;

                                                foreach (string column in columns)
                                                {
                                                    var scores = scoringCriteria.FullScoresByProject[column];

                                                    foreach (Score score in scores)
                                                    {
                                                        // Only scores whose criteria id equals the
                                                        // criterion's FilterId produce a cell; none gives a
                                                        // short row and several give extra cells.
                                                        if (score.CriteriaId == scoringCriteria.Criteria.FilterId)
                                                        {
                                                            var valueNode = doc.createElement("td") as IHTMLDOMNode;
                                                            newRow.appendChild(valueNode);
                                                            var valueCell = valueNode as HTMLTableCell;

                                                            if (createTaskSheet && score.Raw > 0)
                                                            {
                                                                string sheetName = Guid.NewGuid().ToString();
                                                                sheetInformation.Add(sheetName, score.MatchedTasks);
                                                                sheetNames.Add(sheetName, scoringCriteria.Criteria.Name);

                                                                // Raw scores are shown with one decimal place, so 3
                                                                // displays as "3.0".
                                                                valueCell.innerHTML = @"<a href=""#" + sheetName + @""">" + score.Raw.ToString("f1") + "</a>";
                                                            }
                                                            else
                                                            {
                                                                valueCell.innerHTML = score.Raw.ToString("f1");
                                                            }
                                                        }
                                                    }

                                                    // This append runs for every column, but
                                                    // re-appending the same row node only moves it, so
                                                    // the row appears once.
                                                    table.appendChild(newRow);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LastError = e.Message + Environment.NewLine + e.StackTrace;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Generates a single item for a given report type line. This will look like the following in the file
        ///     {displayType:fieldType} - display item (name, description, etc.)
        /// </summary>
        /// <param name="doc">our HTML document being manipulated</param>
        /// <returns></returns>
        private bool GenerateSimpleReport(HTMLDocument doc)
        {
            HTMLBody body = doc.body as HTMLBody;
            IHTMLElementCollection trs = body.getElementsByTagName("tr");
            bool multiColumnReport = false;
            bool initHeaders = false;
            char[] trim = new char[] { '{', '}' };
            bool success = true;

            // Get our report information and populate a dictionary for fast lookup
            Dictionary<string, ReportOutputItem> outputItems = reportOutput.OutputItems
                .ToDictionary(p => p.Criteria.Name, p => p);
            
            try
            {
                foreach (IHTMLElement tr in trs)
                {
                    if (tr is HTMLTableRow)
                    {
                        HTMLTableRow row = tr as HTMLTableRow;
                        if (row != null && row.cells != null && row.cells.length > 0)
                        {
                            // iterate through each cell in the row
                            foreach (IHTMLElement td in row.cells)
                            {
                                // Is this a *cell* (since rows can also be headers - we need a cell)
                                if (td is HTMLTableCell)
                                {
                                    // replace the inner text with strings for criteria
                                    HTMLTableCell cell = td as HTMLTableCell;

                                    // only placeholder cells of the form {...} are replaced
                                    if (!string.IsNullOrEmpty(cell.innerText) && cell.innerText.StartsWith("{") && cell.innerText.EndsWith("}"))
                                    {
                                        // get the header removed. We have to do a search of the doc to correlate the headers
                                        int offset = cell.innerText.IndexOf(":");
                                        if (offset > -1)
                                        {
                                            // strip out the fieldname and the fieldtype, then do the searches
                                            string criteriaName = cell.innerText.Substring(0, offset).Trim(trim);
                                            string fieldName = cell.innerText.Substring(offset + 1, cell.innerText.Length - offset - 1).Trim(trim);

                                            // A criterion name not among the output items throws
                                            // KeyNotFoundException, which the catch below records
                                            // in LastError.
                                            ReportOutputItem outputItem = outputItems[criteriaName];
                                            cell.innerText = RendererCommon.GetFieldText(fieldName.ToLower(), InternalReportType.SimpleList, outputItem, key);
                                        }
                                        else
                                        {
                                            // strip out the fieldname and the fieldtype, then do the searches
                                            string fieldName = cell.innerText.Trim(trim).ToLower();
                                            // These names mark a template row as the per-criterion
                                            // row that is repeated once for each output item.
                                            switch (fieldName)
                                            {
                                                case "name":
                                                case "description":
                                                case "count":
                                                case "threshold1":
                                                case "threshold2":
                                                case "gradetype":
                                                case "score":
                                                    multiColumnReport = true;
                                                    break;
                                            }

                                            // setup the headers and the table multiple outputItem writing
                                            if (multiColumnReport && !initHeaders)
                                            {
                                                initHeaders = true;

                                                // record the header values and rebuild our trs
                                                List<string> headers = new List<string>();
                                                IHTMLElementCollection tds = row.getElementsByTagName("td");
                                                foreach (IHTMLElement templateElement in tds)
                                                {
                                                    if (templateElement is HTMLTableCell)
                                                    {
                                                        var templateCell = templateElement as HTMLTableCell;
                                                        // Header names come from every cell of the template
                                                        // row, so the cell count of the template row sets
                                                        // how many fields each new row gets.
                                                        headers.Add(templateCell.innerText.Trim(trim).ToLower());
                                                    }
                                                }

                                                // the first outputItem fills the template row, the others get new rows
                                                bool skipFirst = true;
                                                IHTMLElementCollection rowCells = null;
                                                foreach (ReportOutputItem reportOutputItem in reportOutput.OutputItems)
                                                {
                                                    // The first item reuses the template row itself,
                                                    // replacing its placeholders in place.
                                                    if (skipFirst)
                                                    {
                                                        skipFirst = false;
                                                        rowCells = row.getElementsByTagName("td");
                                                    }
                                                    else
                                                    {
                                                        // create a TR first and insert into the document
                                                        IHTMLDOMNode newRow = doc.createElement("tr") as IHTMLDOMNode;
                                                        foreach (string header2 in headers)
                                                        {
                                                            IHTMLDOMNode newTd = doc.createElement("td") as IHTMLDOMNode;
                                                            newRow.appendChild(newTd);
                                                        }

                                                        // Find the table section and insert our new row
                                                        if (tr.parentElement is HTMLTableSection)
                                                        {
                                                            HTMLTableSection tableSection = tr.parentElement as HTMLTableSection;
                                                            tableSection.appendChild(newRow);
                                                        }

                                                        // we need to get all the cells again - we added more above
                                                        rowCells = ((HTMLTableRow)newRow).getElementsByTagName("td");
                                                    }

                                                    // j pairs each cell with the header name at the same
                                                    // position, relying on new rows having exactly as
                                                    // many cells as headers.
                                                    int j = 0;

                                                    // insert each item in the row and replace the {CriteriaName: FieldName}
                                                    foreach (IHTMLElement rowElement in rowCells)
                                                    {
                                                        if (rowElement is HTMLTableCell)
                                                        {
                                                            HTMLTableCell rowCell = rowElement as HTMLTableCell;

                                                            // get the score for this filtered version
                                                            var score = reportOutputItem.Score[key];

                                                            // create an internal table link for creating a link to a created task sheet
                                                            if (headers[j].ToLower() == "name" && createTaskSheet && score.Raw > 0)
                                                            {
                                                                string sheetName = Guid.NewGuid().ToString();
                                                                sheetInformation.Add(sheetName, score.MatchedTasks);
                                                                sheetNames.Add(sheetName, reportOutputItem.Criteria.Name);

                                                                rowElement.innerHTML = @"<a href=""#" + sheetName + @""">" +
                                                                    RendererCommon.GetFieldText(headers[j], InternalReportType.SimpleList, reportOutputItem, key) + "</a>";
                                                            }
                                                            else
                                                            {
                                                                rowCell.innerText = RendererCommon.GetFieldText(headers[j], InternalReportType.SimpleList, reportOutputItem, key);
                                                            }

                                                            j++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LastError = e.Message + Environment.NewLine + e.StackTrace;
                // Setting htmlParseDone here is redundant with HandleReportOutput's finally, which
                // sets it regardless.
                htmlParseDone.Set();
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Initialization is done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browser_Initialized(object sender, EventArgs e)
        {
            // Releases the WaitOne in RunReport so navigation to the template can begin.
            htmlLoadDone.Set();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
