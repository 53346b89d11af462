/*
 * Builds Excel workbooks from report results through Office interop, starting from a template
 * workbook. Initialize or the settings form loads the template path, output directory and
 * task-sheet flag into fields. RenderOutput then calls ProcessReport once per project key, or once
 * for a comparison. ProcessReport saves a uniquely named copy of the template, reopens it and
 * hands it to the matrix, simple-list or comparison writer. Each writer finds {tag} cells on the
 * sheet and fills them, and failures return false with the message left in lastError. DoOutputFile
 * later brings the saved file back up in Excel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Microsoft.Office.Interop.Excel;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using GALDEVIOInternal;

// ReSharper disable InconsistentNaming
namespace Renderers
{
    /// <summary>
    /// Implements IOutputRenderer. One instance keeps the Excel application, the last output path
    /// and the last error in fields between calls, so calls on the same instance depend on each
    /// other's state.
    /// </summary>
    public class ExcelGraphicsDriver: IOutputRenderer
    {
        #region Properties

        public event OutputRequestDelegate OutputRequest;
        public string ImageFileName { get { return "Excel-64.png"; } }
        public string SmallImageFileName { get { return "excel.png"; } }
        public string RendererName { get { return "Excel"; } }
        public string Author { get { return Globals.Author; } }
        public string Company { get { return Globals.Author; } }
        public string Version { get { return Globals.Version; } }
        public bool RequiresOutput { get { return false; } }
        /// <summary>
        /// CanCopy and CanPrint are both false, and DoCopy and DoPrint below have empty bodies.
        /// </summary>
        public bool CanCopy { get { return false; } }
        public bool CanPrint { get { return false; } }
        public string Id { get { return "{50B01824-30A3-453c-8E3B-B6A9690840F9}"; } }
        public void DoCopy()
        {
            
        }

        public void DoPrint()
        {
            
        }

        #endregion

        #region variables
        /// <summary>
        /// Template path taken from the "TemplateFile" setting. ProcessReport may replace it with a
        /// full path resolved against the install location, and later calls reuse that resolved
        /// value.
        /// </summary>
        private string fileName = "";
        private string outputDirectory = "";
        private string sheetName = "";
        /// <summary>
        /// Type.Missing is passed wherever an optional COM argument is left at Excel's default.
        /// </summary>
        private Object missing = Type.Missing;
        private Object otrue = true;
        private Object ofalse = false;
        /// <summary>
        /// When true, each non-zero count cell gets its own worksheet listing the matched tasks,
        /// plus a hyperlink to that sheet. It is set from the "CreateTaskSheets" string by both
        /// Initialize and ShowCustomSettingsForm.
        /// </summary>
        private bool createTaskSheet = false;
        /// <summary>
        /// Path of the copy saved by the most recent ProcessReport call. RenderOutput copies it
        /// into the final report information and into each OutputDefinition.
        /// </summary>
        private string outputFileName = "";
        private string lastError = "";
        /// <summary>
        /// The Excel instance is fetched afresh by ProcessReport and DoOutputFile. ProcessReport
        /// clears it only after a run with no errors.
        /// </summary>
        private _Application app = null;
        private ReportUtils reportUtils = new ReportUtils();
        /// <summary>
        /// Created on first use by the FinalOutputs getter. Each successful ProcessReport in
        /// RenderOutput adds one entry.
        /// </summary>
        private List<OutputDefinition> finalOutputs;
        #endregion

        public string LastError { get { return lastError; } }

        #region Custom Settings

        public bool HasCustomSettings { get { return true; } }

        /// <summary>
        /// Reads the four setting keys into locals and pre-fills the dialog with them. TryGetValue
        /// leaves a local null when its key is absent. On accept, all four keys are written back
        /// and the method returns true. On cancel, the dictionary is unchanged and the method
        /// returns false.
        /// </summary>
        public bool ShowCustomSettingsForm(ref Dictionary<string, string> settings)
        {
            string templateFile = "";
            string outputDirectory = "";
            string sheetName = "";
            string createTaskString = "";
            bool changed = false;

            settings.TryGetValue("TemplateFile", out templateFile);
            settings.TryGetValue("OutputDirectory", out outputDirectory);
            settings.TryGetValue("SheetName", out sheetName);
            settings.TryGetValue("CreateTaskSheets", out createTaskString);

            // Boolean.Parse accepts only "True" or "False", ignoring case and surrounding white
            // space. Any other stored text throws FormatException here. This step also updates the
            // createTaskSheet field, even if the dialog is later cancelled.
            if (!String.IsNullOrEmpty(createTaskString))
            {
                createTaskSheet = Boolean.Parse(createTaskString);
            }

            var form = new ExcelGraphicsDriverSettings();
            form.OutputDirectory = outputDirectory;
            form.TemplateDocument = templateFile;
            form.SheetName = sheetName;
            form.CreateTaskSheets = createTaskSheet;

            var result = form.ShowDialog();
            // Only an explicit true result counts as acceptance. Any other result leaves the
            // settings untouched.
            if (result == true)
            {
                templateFile = form.TemplateDocument;
                outputDirectory = form.OutputDirectory;
                settings["TemplateFile"] = form.TemplateDocument;
                settings["OutputDirectory"] = form.OutputDirectory;
                settings["SheetName"] = form.SheetName;
                // The flag is stored as "True" or "False", the form that Boolean.Parse in
                // Initialize reads back.
                settings["CreateTaskSheets"] = form.CreateTaskSheets.ToString();
                changed = true;
            }

            return changed;
        }

        #endregion

        #region Output Settings

        /// <summary>
        /// Copies the settings into fields. A missing key makes TryGetValue set the field to null.
        /// The writers then use "Sheet1" whatever SheetName held, because of the assignment that
        /// follows the reads. The method returns true unless Boolean.Parse throws.
        /// </summary>
        public bool Initialize(Dictionary<string, string> settings)
        {
            string createTaskString;
            settings.TryGetValue("TemplateFile", out fileName);
            settings.TryGetValue("OutputDirectory", out outputDirectory);
            settings.TryGetValue("SheetName", out sheetName);
            settings.TryGetValue("CreateTaskSheets", out createTaskString);
            sheetName = "Sheet1";

            if (!String.IsNullOrEmpty(createTaskString))
            {
                createTaskSheet = Boolean.Parse(createTaskString);
            }
            return true;
        }

        #endregion

        #region Output Rendering

        /// <summary>
        /// Non-comparison reports get one workbook per project key. The loop stops at the first
        /// failure and returns false, but any outputs already added stay in FinalOutputs.
        /// finalReportInformation.FileName ends up holding the last file written.
        /// </summary>
        public bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalReportInformation)
        {

            if (reportOutput.ReportTypeId != ReportTypeIds.ComparisonId)
            {
                foreach (string key in reportOutput.ProjectKeys)
                {
                    if (!ProcessReport(reportOutput,key))
                    {
                        return false;
                    }
                    finalReportInformation.FileName = outputFileName;
                    // DisplayName is the key's file name without its extension, so "C:\p\Plan.mpp"
                    // becomes "Plan".
                    FinalOutputs.Add(new OutputDefinition { HasOutputFile = true, InputName = key, DisplayName = Path.GetFileNameWithoutExtension(key), HasOutputDisplay = false, OutputFileName = outputFileName });
                }
            }
            else
            {
                // A comparison covers all projects in one workbook, so the empty key is passed.
                // The comparison writer does not use the key.
                if (!ProcessReport(reportOutput, ""))
                {
                    return false;
                }
                finalReportInformation.FileName = outputFileName;
                // InputName joins the keys with ", ", so the keys "a.mpp" and "b.mpp" give "a.mpp,
                // b.mpp".
                FinalOutputs.Add(new OutputDefinition { HasOutputFile = true, InputName = String.Join(", ", reportOutput.ProjectKeys.ToArray()), DisplayName = RendererCommon.GetDisplayNames(reportOutput.ProjectKeys), HasOutputDisplay = false, OutputFileName = outputFileName });
            }
            return true;
        }

        /// <summary>
        /// Works in this order: check Excel, resolve the template, save and reopen a copy, check
        /// that items exist, dispatch by report type, then rename and select the sheet. Exceptions
        /// inside the try block become lastError and a false return.
        /// </summary>
        private bool ProcessReport(ReportOutput reportOutput, string key)
        {
            // Indexes items by criteria name for the "{Criteria:field}" tags. Duplicate names make
            // ToDictionary throw. Because this runs before the try block, that exception leaves
            // the method instead of going into lastError.
            var outputCriteria = reportOutput.OutputItems.ToDictionary(p => p.Criteria.Name, p => p);

            bool hasErrors = false;
            if (!OfficeUtils.IsExcelInstalled())
            {
                lastError = "Could not find an Excel installation";
                return false;
            }

            app = OfficeUtils.GetExcelInstance();

            try
            {
                if (!hasErrors && app != null)
                {
                    // An existing path is used as given. An empty path is an error. Any other path
                    // is treated as relative to the install location, so "Templates\X.xls" becomes
                    // that folder combined with "Templates\X.xls", and it must exist there.
                    if (!File.Exists(fileName))
                    {
                        if (String.IsNullOrEmpty(fileName))
                        {
                            lastError = "No output template file defined.";
                            return false;
                        }
                        else
                        {
                            fileName = Path.Combine(Win32Helper.GetGALDEVIOLocation(), fileName);
                            if (!File.Exists(fileName))
                            {
                                lastError = "Unable to locate template file "+fileName;
                                return false;    
                            }
                        }
                    }
                    fileName = Path.GetFullPath(fileName);
                    app.Visible = true;
                    // Opens the template, then saves the active workbook (the template just
                    // opened) under a new unique name in the output directory.
                    Workbook workbook = ReportUtils.OpenWorkbook(app, fileName);

                    outputFileName = RendererCommon.GenerateUniqueFileName(fileName, outputDirectory, "");

                    ExcelUtils.TrySaveCopyAs(app.ActiveWorkbook, outputFileName);
                    if (workbook != null)
                    {
                        // The template is closed without saving, and only the copy is reopened.
                        // All the writing that follows lands in the copy, and the template file is
                        // left as it was.
                        ExcelUtils.TryCloseWorkbook(workbook, false);
                    }
                    ExcelUtils.TryOpenWorkbook(app, outputFileName);

                    var hasContent = false;

                    // This check runs after the copy has already been saved, so an empty item list
                    // still leaves a fresh copy of the template on disk.
                    if (reportOutput.OutputItems.Count() == 0)
                    {
                        lastError = "No report items to generate";
                        return false;
                    }

                    // An ID that is missing from the map and a mapped type that has no case here
                    // both produce the same "not supported" message.
                    if (ReportTypeIds.ReportType.ContainsKey(reportOutput.ReportTypeId))
                    {
                        var reportType = ReportTypeIds.ReportType[reportOutput.ReportTypeId];
                        switch (reportType)
                        {
                            case InternalReportType.Matrix:
                                hasContent = ProcessMatrixReport(app, outputCriteria, reportOutput, key);
                                break;
                            case InternalReportType.SimpleList:
                                hasContent = ProcessSimpleReport(app, outputCriteria, reportOutput, key);
                                break;
                            case InternalReportType.Comparison:
                            hasContent = ProcessComparisonReport(app, reportOutput);
                            break;
                            default:
                                lastError = "Report type ID:" + reportOutput.ReportTypeId + " is not supported by this output driver.";
                                return false;
                        }
                    }
                    else
                    {
                        lastError = "Report type ID:" + reportOutput.ReportTypeId + " is not supported by this output driver.";
                        return false;
                    }

                    // A false result means the writer has already set lastError.
                    if (!hasContent)
                    {
                        return false;
                    }

                    // The filled sheet is renamed to a unique name based on "Main" and then
                    // selected, so that it is the one showing.
                    var worksheet = app.ActiveWorkbook.Sheets[sheetName] as Worksheet;
                    var newName = ReportUtils.GetUniqueTaskSheetName(app.ActiveWorkbook, "Main");
                    worksheet.Name = newName;

                    if (worksheet != null)
                    {
                        worksheet.Select(missing);
                    }
                }
                else
                {
                    lastError = "Error connecting to Microsoft Excel";
                    hasErrors = true;
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                hasErrors = true;
            }
            // On success, Excel is brought to the foreground and the reference is dropped. After a
            // failure, the app field keeps the instance.
            if (!hasErrors)
            {
                OfficeUtils.ForceExcelToForeground(app);
                app = null;
            }

            return !hasErrors;
        }

        /// <summary>
        /// Looks for a worksheet in the active workbook whose name matches exactly, with case
        /// counting. If none matches, it adds a new worksheet with Excel's default placement and
        /// gives it the name. Callers therefore always get a sheet, even though a new one contains
        /// no tags.
        /// </summary>
        private Worksheet GetSheetByName(_Application app, string sheetName)
        {
            Worksheet sheet = null;
            foreach (Worksheet worksheet in app.ActiveWorkbook.Worksheets)
            {
                if (worksheet.Name == sheetName)
                {
                    sheet = worksheet;
                    break;
                }
            }
            if (sheet == null)
            {
                sheet = app.ActiveWorkbook.Worksheets.Add(missing, missing, missing, missing) as Worksheet;
                sheet.Name = sheetName;
            }
            return sheet;
        }

        /// <summary>
        /// Column headers are written rightwards from the {x-axis} cell. Each row criterion then
        /// gets one row below that, with its label in the {y-axis} column. For example, with
        /// {x-axis} at C2 and {y-axis} at B2, headers go to C2, D2 and onwards, labels to B3, B4
        /// and onwards, and counts start at C3.
        /// </summary>
        private bool ProcessMatrixReport(_Application app, Dictionary<string, ReportOutputItem> outputCriteria, ReportOutput reportOutput, string key)
        {
            bool hasErrors = false;

            try
            {
                Worksheet wsTemplate = GetSheetByName(app, sheetName);
                // Trim strips every leading and trailing brace, so "{{X-Axis}}" still matches,
                // because the comparison below is made on lower-cased text.
                char[] charsToTrim = new char[] { '{', '}' };
                int startingColumnX = -1;
                int startingRowX = -1;
                int startingColumnY = -1;
                int startingRowY = -1;

                //find start of data and place results there
                //find cell with "x-axis" text
                foreach (Range usedCell in wsTemplate.UsedRange)
                {
                    if (usedCell.Value2 != null)
                    {
                        string fieldValue = usedCell.Value2.ToString();
                        if (fieldValue.StartsWith("{") && fieldValue.EndsWith("}"))
                        {
                            fieldValue = fieldValue.Trim(charsToTrim);
                            if (fieldValue.ToLower() == "x-axis")
                            {
                                startingColumnX = usedCell.Column;
                                startingRowX = usedCell.Row;
                            }
                            if (fieldValue.ToLower() == "y-axis")
                            {
                                startingColumnY = usedCell.Column;
                                startingRowY = usedCell.Row;
                            }
                        }
                        // The scan stops once both tags have been seen. Until then, a repeated tag
                        // overwrites the earlier position.
                        if (startingRowX > -1 && startingColumnX > -1 && startingColumnY > -1 && startingRowY > -1)
                        {
                            break;
                        }
                    }
                }

                if (startingRowX == -1 || startingColumnX == -1 || startingColumnY == -1 || startingRowY == -1)
                {
                    lastError = "For a matrix report the starting x and y axis must be defined.  The proper tags that must exist are {x-axis} and {y-axis}.";
                    return false;
                }

                // Items with a positive ColumnNumber become columns and items with a positive
                // RowNumber become rows, each sorted by its number. One item can be both, or
                // neither.
                var criteriaX = reportOutput.OutputItems.Where(p => p.ColumnNumber > 0).OrderBy(p => p.ColumnNumber).ToList();
                var criteriaY = reportOutput.OutputItems.Where(p => p.RowNumber > 0).OrderBy(p => p.RowNumber).ToList();

                int currentColumn = startingColumnX;
                int currentRow = startingRowX;

                foreach (var criteria in criteriaX)
                {
                    Range cell = wsTemplate.Cells[currentRow, currentColumn] as Range;
                    cell.Value2 = criteria.Criteria.Name;
                    cell.Font.Bold = true;
                    cell.EntireColumn.AutoFit();
                    currentColumn++;
                }

                //Go down a row and start printing the y-axis, add 1 as we printed the x-axis criteria
                currentRow++;
                foreach (var rowCriteria in criteriaY)
                {
                    // Each row restarts at the y-axis column. The counts for that row then begin
                    // one column to its right.
                    currentColumn = startingColumnY;
                    Range cell = wsTemplate.Cells[currentRow, currentColumn] as Range;
                    cell.Value2 = rowCriteria.Criteria.Name;
                    cell.Font.Bold = true;
                    cell.EntireColumn.AutoFit();
                    currentColumn++;

                    foreach (var columnCriteria in criteriaX)
                    {
                        // Counts the tasks matched by both the row and the column criterion for
                        // this project. The match is made on UniqueIdentifier, so row tasks
                        // {1,2,3} and column tasks {2,3,4} give 2. Join yields one result per
                        // matching pair, so duplicates in either list raise the count. A key
                        // missing from Score throws, and the catch below reports it.
                        var matchedTasks = rowCriteria.Score[key].MatchedTasks.Join(columnCriteria.Score[key].MatchedTasks, 
                            t => t.UniqueIdentifier, 
                            o => o.UniqueIdentifier, 
                            (t, o) => t).ToList();

                        cell = wsTemplate.Cells[currentRow, currentColumn] as Range;
                        cell.Value2 = matchedTasks.Count.ToString();
                        
                        // ReSharper disable once InvertIf
                        if (matchedTasks.Count > 0 && createTaskSheet)
                        {
                            Worksheet taskSheet = reportUtils.CreateExcelTaskWorksheet(app, matchedTasks, rowCriteria.Criteria.Name + "-" + columnCriteria.Criteria.Name);
                            // The sheet name is wrapped in single quotes so that names containing
                            // spaces or hyphens still resolve as the link target. The tip reads "N
                            // tasks", and the cell keeps the count as its text.
                            cell.Hyperlinks.Add(cell, "", "'" + taskSheet.Name + "'!A1", matchedTasks.Count.ToString() + " tasks", matchedTasks.Count.ToString());
                        }
                        currentColumn++;
                    }
                    currentRow++;
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                hasErrors = true;
            }

            return !hasErrors;
        }

        /// <summary>
        /// Scans for the same tags. Headers are the file names of the project keys, taken from the
        /// first item, and are written rightwards from {x-axis}. Each output item then gets one row
        /// below, with its name in the {y-axis} column and its raw scores to the right.
        /// </summary>
        private bool ProcessComparisonReport(_Application app, ReportOutput reportOutput)
        {
            try
            {
                Worksheet wsTemplate = GetSheetByName(app, sheetName);
                char[] charsToTrim = new char[] { '{', '}' };
                int startingColumnX = -1;
                int startingRowX = -1;
                int startingColumnY = -1;
                int startingRowY = -1;

                //find start of data and place results there
                //find cell with "x-axis" text
                foreach (Range usedCell in wsTemplate.UsedRange)
                {
                    if (usedCell.Value2 != null)
                    {
                        string fieldValue = usedCell.Value2.ToString();
                        if (fieldValue.StartsWith("{") && fieldValue.EndsWith("}"))
                        {
                            fieldValue = fieldValue.Trim(charsToTrim);
                            if (fieldValue.ToLower() == "x-axis")
                            {
                                startingColumnX = usedCell.Column;
                                startingRowX = usedCell.Row;
                            }
                            if (fieldValue.ToLower() == "y-axis")
                            {
                                startingColumnY = usedCell.Column;
                                startingRowY = usedCell.Row;
                            }
                        }
                        if (startingRowX > -1 && startingColumnX > -1 && startingColumnY > -1 && startingRowY > -1)
                        {
                            break;
                        }
                    }
                }

                if (startingRowX == -1 || startingColumnX == -1 || startingColumnY == -1 || startingRowY == -1)
                {
                    lastError = "For a comparison report the starting x and y axis must be defined.  The proper tags that must exist are {x-axis} and {y-axis}.";
                    return false;
                }

                // Must run before OutputItems[0] is read below. An empty list would otherwise
                // throw.
                if (reportOutput.OutputItems.Count() == 0)
                {
                    lastError = "No report items to generate";
                    return false;
                }

                int currentColumn = startingColumnX;
                int currentRow = startingRowX;
                var keys = new List<string>();

                // The key order found here fixes the header order. The same list is reused for
                // every row, so values follow that order.
                foreach (string key in reportOutput.OutputItems[0].FullScoresByProject.Keys)
                {
                    keys.Add(key);
                    var fileName = Path.GetFileName(key);
                    Range cell = wsTemplate.Cells[currentRow, currentColumn] as Range;
                    cell.Value2 = fileName;
                    cell.Font.Bold = true;
                    currentColumn++;
                }
                currentRow++;
                foreach (var criteria in reportOutput.OutputItems)
                {
                    currentColumn = startingColumnY;
                    Range cell = wsTemplate.Cells[currentRow, currentColumn] as Range;
                    cell.Value2 = criteria.Criteria.Name;
                    cell.Font.Bold = true;
                    foreach (string key in keys)
                    {
                        // The indexer throws if an item lacks a key that the first item had, and
                        // the catch reports it.
                        List<Score> scores = criteria.FullScoresByProject[key];
                        foreach (Score score in scores)
                        {
                            if (score.CriteriaId == criteria.Criteria.FilterId)
                            {
                                // The column moves right before each matching score is written.
                                // With the label in B3, values go to C3, D3 and onwards, and only
                                // scores whose CriteriaId equals the item's FilterId take a
                                // column.
                                currentColumn++;
                                cell = wsTemplate.Cells[currentRow, currentColumn] as Range;
                                cell.Value2 = score.Raw;
                                if (score.Raw > 0 && createTaskSheet)
                                {
                                    var baseName = Path.GetFileNameWithoutExtension(key) + "-" + criteria.Criteria.Name;
                                    Worksheet taskSheet = reportUtils.CreateExcelTaskWorksheet(app, score.MatchedTasks, baseName);
                                    cell.Hyperlinks.Add(cell, "", "'" + taskSheet.Name + "'!A1", score.Raw + " tasks", score.Raw.ToString());
                                }
                            }
                        }
                    }
                    currentRow++;
                }

                wsTemplate.Activate();
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles two tag forms. "{Criteria:field}" fills one cell from the named item. A bare
        /// field tag such as "{Name}" marks a template row, which is filled once per output item.
        /// The hasWritten flag makes only the first bare tag found start that expansion.
        /// </summary>
        private bool ProcessSimpleReport(_Application app, Dictionary<string, ReportOutputItem> outputCriteria, ReportOutput reportOutput, string key)
        {
            char[] charsToTrim = new char[] { '{', '}' };
            bool hasErrors = false;
            bool hasWritten = false;
            // Kept so that the catch can restore the caller's culture if an exception interrupts
            // the en-US block.
            var callerCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Worksheet wsTemplate = GetSheetByName(app, sheetName);
                foreach (Range cell in wsTemplate.UsedRange)
                {
                    if (cell.Value2 != null)
                    {
                        var fieldValue = cell.Value2.ToString();
                        if (fieldValue.StartsWith("{") && fieldValue.EndsWith("}"))
                        {
                            // For "{Task:Count}", the colon is at index 5. That gives the criteria
                            // name "Task" and the field "count" after trimming and lower-casing.
                            // The name lookup counts case, and an unknown name leaves the cell as
                            // it is.
                            var index = fieldValue.IndexOf(":");
                            if (index > -1)
                            {
                                var criteriaName = fieldValue.Substring(0, index).Trim(charsToTrim);
                                var cleanedField = fieldValue.Substring(index + 1, fieldValue.Length - index - 1).Trim(charsToTrim);
                                if (outputCriteria.ContainsKey(criteriaName))
                                {
                                    var itemCriteria = outputCriteria[criteriaName];
                                    cell.Value2 = RendererCommon.GetFieldText(cleanedField.ToLower(), InternalReportType.SimpleList, itemCriteria, key);
                                }
                            }
                            else
                            {
                                // Bare tags are matched in lower case. Bare tags that are not
                                // listed here are left in place.
                                switch (fieldValue.Trim(charsToTrim).ToLower())
                                {
                                    case "name":
                                    case "description":
                                    case "count":
                                    case "threshold1":
                                    case "threshold2":
                                    case "gradetype":
                                    case "score":
                                        if (!hasWritten)
                                        {
                                            hasWritten = true;
                                            var tags = new List<string>();
                                            var firstColumn = -1;
                                            var startingRow = -1;
                                            var currentThread = Thread.CurrentThread;
                                            var origCulture = currentThread.CurrentCulture;
                                            // en-US is forced while the rows are written so that
                                            // numbers written through Value2 are formatted the
                                            // same way on any machine. The original culture is
                                            // restored after the rows, or in the catch below when
                                            // an exception is thrown before that.
                                            currentThread.CurrentCulture = new CultureInfo("en-US");
                                            startingRow = cell.Row;
                                            var rowRange = wsTemplate.Cells[startingRow, 1] as Range;
                                            rowRange = rowRange.EntireRow;

                                            // Collects every braced cell in the template row, in
                                            // column order, and records the first one's column.
                                            // Values are later written to adjacent columns
                                            // starting there, in tag order, whatever gaps the
                                            // template row has.
                                            foreach (Range rowCell in rowRange.Cells)
                                            {
                                                if (rowCell.Value2 != null && !String.IsNullOrEmpty(rowCell.Value2.ToString()))
                                                {
                                                    var rowFieldValue = rowCell.Value2.ToString();
                                                    if (rowFieldValue.StartsWith("{") && rowFieldValue.EndsWith("}"))
                                                    {
                                                        if (firstColumn == -1)
                                                        {
                                                            firstColumn = rowCell.Column;
                                                        }
                                                        var cleanedField = rowFieldValue.Trim(charsToTrim);
                                                        tags.Add(cleanedField);
                                                    }
                                                }
                                            }

                                            var oRange = rowRange;
                                            foreach (var output in reportOutput.OutputItems)
                                            {
                                                var column = firstColumn;
                                                foreach (var tag in tags)
                                                {
                                                    var targetCell = oRange.Cells[1, column] as Range;
                                                    var text = RendererCommon.GetFieldText(tag, InternalReportType.SimpleList, output, key);
                                                    targetCell.Value2 = text;
                                                    // The comparison here counts case and uses the
                                                    // trimmed tag text. "{Name}" gets a task-sheet
                                                    // hyperlink, but "{name}", which still starts the
                                                    // expansion, does not.
                                                    if (createTaskSheet && tag == "Name")
                                                    {
                                                        var score = output.Score[key];
                                                        if (score.Raw > 0 && createTaskSheet)
                                                        {
                                                            var taskSheet = reportUtils.CreateExcelTaskWorksheet(app, score.MatchedTasks, output.Criteria.Name);
                                                            targetCell.Hyperlinks.Add(targetCell, "", "'" + taskSheet.Name + "'!A1", score.Raw + " tasks", text);
                                                        }
                                                    }
                                                    column++;
                                                }

                                                // After an item's row is filled, it is copied with
                                                // formats to the row below, which the next item then
                                                // overwrites. For N items, rows R to R+N-1 end up
                                                // filled, and the spare copy left at R+N is deleted
                                                // below. The copy goes through the clipboard.
                                                oRange.EntireRow.Copy(missing);
                                                oRange = oRange.get_Offset(1, 0);
                                                oRange.PasteSpecial(XlPasteType.xlPasteAll, XlPasteSpecialOperation.xlPasteSpecialOperationNone, missing, missing);
                                            }
                                            oRange.Delete(missing);
                                            currentThread.CurrentCulture = origCulture;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                hasErrors = true;
                lastError = ex.Message;
                Thread.CurrentThread.CurrentCulture = callerCulture;
            }

            return !hasErrors;
        }

        #endregion

        #region Direct Output

        /// <summary>
        /// There is no on-screen display, in line with HasOutputDisplay being false in
        /// RenderOutput.
        /// </summary>
        public UserControl DoOutputDisplay(OutputDefinition outputDefinition)
        {
            return null;
        }

        /// <summary>
        /// If the active workbook already is the output file, it is shown and A1 is selected.
        /// Otherwise the file is opened. Once Excel has been reached, the method returns true.
        /// </summary>
        public bool DoOutputFile(OutputDefinition outputDefinition)
        {
            bool hasErrors = false;
            if (!OfficeUtils.IsExcelInstalled())
            {
                lastError = "Could not find an Excel installation";
                return false;
            }

            app = OfficeUtils.GetExcelInstance();

            if (app == null)
            {
                lastError = "Error connecting to Microsoft Excel";
                return false;
            }

            Worksheet sheet = null;
            Workbook workbook = null;
            try
            {
                // Reading the active workbook can throw when Excel has none open. Any exception
                // leaves both values null, which leads to opening the file instead.
                workbook = app.ActiveWorkbook;
                sheet = app.ActiveWorkbook.ActiveSheet as Worksheet;
            }
            catch (Exception)
            {
            }

            bool hasOpened = false;
            if (workbook != null && sheet != null)
            {
                // The full paths are compared without regard to case.
                if (workbook.FullName.ToLower() == outputDefinition.OutputFileName.ToLower())
                {
                    app.Visible = true;
                    sheet.Activate();
                    Range cell = sheet.Cells[1,1] as Range;
                    cell.Select();
                    hasOpened = true;
                }
            }

            if (!hasOpened)
            {
                ExcelUtils.TryOpenWorkbook(app, outputDefinition.OutputFileName);
            }
            app.Visible = true;
            OfficeUtils.ForceExcelToForeground(app);
            return !hasErrors;
        }

        #endregion

        public bool HasDefaultSettings
        {
            get { return true; }
        }

        /// <summary>
        /// Defaults depend on the report ID. An unrecognised ID gives an empty template path, which
        /// ProcessReport later rejects with "No output template file defined."
        /// </summary>
        public Dictionary<string, string> GetDefaultSettings(string reportId)
        {
            var settings = new Dictionary<string, string>();
            settings["TemplateFile"] = GetDefaultTemplate(reportId);
            settings["OutputDirectory"] = Win32Helper.GetGALDEVIODocumentOutputLocation();
            settings["SheetName"] = "Sheet1";
            // Stored as "True", the text that Boolean.Parse in Initialize reads back.
            settings["CreateTaskSheets"] = true.ToString();
            return settings;
        }

        public List<OutputDefinition> FinalOutputs { 
            get { 
                if (finalOutputs == null) {
                    finalOutputs = new List<OutputDefinition>();
                }
                return finalOutputs;
            }
        }

        /// <summary>
        /// Each known report ID maps to a template path under the install location. Any other ID
        /// returns the empty string.
        /// </summary>
        private string GetDefaultTemplate(string reportId)
        {
            var templateFile = "";

            if (reportId == ReportTypeIds.SimpleListId)
            {
                templateFile = Path.Combine(Win32Helper.GetGALDEVIOLocation(), @"Templates\Simple List\Excel\Excel-Simple-Report-Template.xls");
            }
            else if (reportId == ReportTypeIds.MatrixId)
            {
                templateFile = Path.Combine(Win32Helper.GetGALDEVIOLocation(), @"Templates\Matrix\Excel\Excel-Matrix-Report-Template.xls");
            }
            else if (reportId == ReportTypeIds.ComparisonId)
            {
                templateFile = Path.Combine(Win32Helper.GetGALDEVIOLocation(), @"Templates\Comparison\Excel\Excel-Comparison-Report-Template.xls");
            }
            return templateFile;
        }
    }
}
