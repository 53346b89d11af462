/*
 * Builds an Excel scorecard through Office COM interop, with one row per criterion in a
 * ReportOutput showing its score, its matched task count and the percent bands that map to green,
 * yellow and red. Settings arrive as strings in a dictionary, and LoadSettings parses them into
 * five boolean fields. Those fields steer both the header layout and the per-row cells, so
 * SetupColumnHeaders and CreateReportItemCells must agree on which optional columns exist.
 * RenderOutput calls ProduceScoresheet once per project key. The Excel instance it attaches to or
 * starts is kept in a field so that DoOutputFile can later bring that window forward.
 */
#region Using Headers

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using System.Windows.Controls;

using GALDEVIOCommon;
using GALDEVIOCommon.Objects;

using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using GALDEVIOInternal;
using System.IO;

#endregion

namespace Renderers
{
	/// <summary>
	/// This renderer produces a scorecard in Excel
	/// </summary>
	public class ExcelAnalyzerRenderer : IOutputRenderer
	{
        #region IOutputRenderer Members

        public event OutputRequestDelegate OutputRequest;

        /// <summary>
        /// Holds the message from the most recent failure in rendering or display; it is only ever
        /// assigned on failure and never reset, so read it only after a call has returned false.
        /// </summary>
        public string LastError { get { return lastError;}}
        
        public string Id { get { return "{19400320-6CD8-41a6-B720-46D93CD36491}"; } }

        public string RendererName { get { return "Analyzer Scorecard (Excel)"; } }

        public string Author { get { return Globals.Author; } }

        public string Company { get { return Globals.Author; } }

        public string Version { get { return Globals.Version; } }

        /// <summary>
        /// The workbook lives inside the running Excel process, and RenderOutput records its
        /// outputs under the name "internal" rather than a path on disk.
        /// </summary>
        public bool RequiresOutput { get { return false; } }

        public string ImageFileName { get { return "Excel-64.png"; } }

        public string SmallImageFileName { get { return "excel.png"; } }

        public bool HasCustomSettings { get { return true; } }

        /// <summary>
        /// Copy and print are reported as unavailable, and their handlers do nothing.
        /// </summary>
        public bool CanCopy { get { return false; } }
        public bool CanPrint { get { return false; } }
        public void DoCopy() { }
        public void DoPrint() { }

        /// <summary>
        /// Shows the settings form
        /// </summary>
        public bool ShowCustomSettingsForm(ref Dictionary<string, string> settings)
        {
            // Loading first makes the dialog open with the values in the dictionary, or with the
            // current field values for any key the dictionary lacks.
            LoadSettings(settings);

            ExcelAnalyzerTable settingsDialog = new ExcelAnalyzerTable();
            settingsDialog.BoldRedTasks = boldRedTasks;
            settingsDialog.CreateTaskSheet = createTaskSheet;
            settingsDialog.IncludeCriteriaDescriptions = includeCriteriaDescriptions;
            settingsDialog.ColorCells = colorCells;
            settingsDialog.IncludeMatchingTaskIds = includeMatchingTaskIds;

            // ShowDialog returns a nullable bool; only an explicit true counts as acceptance, so
            // cancelling or closing the window leaves the dictionary untouched.
            bool? dialogResult = settingsDialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Values are stored through bool.ToString as "True" or "False", which
                // Convert.ToBoolean in LoadSettings parses back; only the dictionary is updated
                // here, and the fields change the next time LoadSettings runs.
                settings["BoldRedTasks"] = settingsDialog.BoldRedTasks.ToString();
                settings["CreateTaskSheet"] = settingsDialog.CreateTaskSheet.ToString();
                settings["ColorCells"] = settingsDialog.ColorCells.ToString();
                settings["IncludeCriteriaDescriptions"] = settingsDialog.IncludeCriteriaDescriptions.ToString();
                settings["IncludeMatchingTaskIds"] = settingsDialog.IncludeMatchingTaskIds.ToString();
            }

            // Returns true whether or not the user accepted the dialog; the caller sees the
            // outcome only through the dictionary contents.
            return true;
        }

        public bool HasDefaultSettings { get { return true; } }

        public Dictionary<string, string> GetDefaultSettings(string reportId)
        {
            // Every option defaults to "True", matching the initial values of the setting fields;
            // reportId does not affect the result.
            return new Dictionary<string, string>()
            {
                {"BoldRedTasks", true.ToString()},
                {"CreateTaskSheet", true.ToString()},
                {"ColorCells", true.ToString()},
                {"IncludeCriteriaDescriptions", true.ToString()},
                {"IncludeMatchingTaskIds", true.ToString()}
            };
        }

        /// <summary>
        /// Initializes the renderer
        /// </summary>
        public bool Initialize(Dictionary<string, string> settings)
        {
            // Reports success unconditionally; a malformed value in settings makes
            // Convert.ToBoolean throw out of this call instead of returning false.
            LoadSettings(settings);
            return true;
        }

        /// <summary>
        /// Loads the renderer settings from the settings dictionary
        /// </summary>
        void LoadSettings(Dictionary<string, string> settings)
        {
            string createTaskSheetSetting = "";
            string includeCriteriaDescriptionsSetting = "";
            string colorCellsSetting = "";
            string boldRedTasksSetting = "";
            string includeMatchingTaskIdsSetting = "";

            // Each key is optional: when TryGetValue fails, the matching field keeps its previous
            // value, which starts as true. A present value must be a boolean literal such as
            // "True" or "false" (case is ignored); any other text throws FormatException.
            if (settings.TryGetValue("CreateTaskSheet", out createTaskSheetSetting))
            {
                createTaskSheet = Convert.ToBoolean(createTaskSheetSetting);
            }
            if (settings.TryGetValue("ColorCells", out colorCellsSetting))
            {
                colorCells = Convert.ToBoolean(colorCellsSetting);
            }
            if (settings.TryGetValue("IncludeCriteriaDescriptions", out includeCriteriaDescriptionsSetting))
            {
                includeCriteriaDescriptions = Convert.ToBoolean(includeCriteriaDescriptionsSetting);
            }
            if (settings.TryGetValue("BoldRedTasks", out boldRedTasksSetting))
            {
                boldRedTasks = Convert.ToBoolean(boldRedTasksSetting);
            }
            if (settings.TryGetValue("IncludeMatchingTaskIds", out includeMatchingTaskIdsSetting))
            {
                includeMatchingTaskIds = Convert.ToBoolean(includeMatchingTaskIdsSetting);
            }
        }

        /// <summary>
        /// Render the output
        /// </summary>
        public bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalReportInformation)
        {
            // An empty item list fails early with a message, before Excel is touched or any output
            // is recorded.
            if (reportOutput.OutputItems.Count() == 0)
            {
                lastError = "No report items to generate";
                return false;
            }

            bool success = true;

            try
            {
                // One scorecard workbook is produced per project key, and each item's score is
                // read through the key-indexed Score.
                foreach (string projectKey in reportOutput.ProjectKeys)
                {
                    // Stops at the first key that fails and returns false without recording it;
                    // ProduceScoresheet has already set lastError, and workbooks made for earlier
                    // keys stay open in Excel with their entries kept in FinalOutputs.
                    if (!ProduceScoresheet(reportOutput, projectKey))
                        return false;

                    // The workbook is not saved to disk here, so both the report information and
                    // the output definition carry the name "internal"; DoOutputFile does not read
                    // it and works from the live Excel instance.
                    finalReportInformation.FileName = "internal";
                    // DisplayName drops the directory and extension from the key, so a key of
                    // "C:\Plans\Budget.plan" is shown as "Budget", while InputName keeps the full
                    // key.
                    FinalOutputs.Add(new OutputDefinition()
                    {
                        HasOutputFile = true,
                        DisplayName = Path.GetFileNameWithoutExtension(projectKey),
                        InputName = projectKey,
                        HasOutputDisplay = false,
                        OutputFileName = "internal"
                    });
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                success = false;
            }

            return success;
        }
     
		#endregion
        

        #region Produce Excel


        /// <summary>
        /// Produce the Excel analyzer scorecard
        /// </summary>
        /// <returns></returns>
        bool ProduceScoresheet(ReportOutput reportOutput, string key)
        {
            bool error = false;

            // Checked before any COM call, so a machine without Excel gets a readable message
            // rather than a COM exception.
            if(!OfficeUtils.IsExcelInstalled())
            {
                lastError = "Could not find an Excel installation";
                return false;
            }

            try
            {
                // ToDictionary throws if two items share a criteria name; the outer catch turns
                // that into lastError and a false result, so criteria names must be unique within
                // a report.
                var outputItemsDictionary = reportOutput.OutputItems.ToDictionary(p => p.Criteria.Name, p => p);

                #region Start Excel
                // get an instance of Excel running
                try
                {
                    // GetActiveObject attaches to an Excel instance that is already running. When
                    // none is registered it throws, the empty catch swallows the exception, and
                    // app keeps whatever it held before, including an instance from an earlier
                    // render.
                    app = System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application") as Excel.Application;
                }
                catch (Exception)
                {
                }

                // A new Excel process is started only when no instance was obtained; if starting
                // fails, the message is recorded and the sheet building below is skipped.
                if (app == null)
                {
                    try
                    {
                        app = new Excel.Application();
                    }
                    catch (Exception ex)
                    {
                        lastError = ex.Message;
                        error = true;
                    }
                }
                #endregion

                // Proceeds only when an instance exists and starting one did not fail; otherwise
                // the method reports failure and keeps any message from the start attempt.
                if (!error && app != null)
                {
                    // If there is a docking pane open with no workbok open, then adding a workbook to it will cause an error later
                    // so simply add a blank workbook if there isn't one open already.
                    if (app.ActiveWorkbook == null)
                    {
                        app.Workbooks.Add(missing);
                    }
                    // The scorecard goes into a fresh workbook, which is activated so that
                    // Sheets.Add and the unique-name lookup below act on it rather than on a
                    // workbook the user had open.
                    Excel.Workbook dataWorkbook = app.Workbooks.Add(missing);
                    dataWorkbook.Activate();
                    // Passing Type.Missing for all four optional arguments lets Excel place the
                    // new sheet using its defaults.
                    Excel.Worksheet worksheet = app.ActiveWorkbook.Sheets.Add(missing, missing, missing, missing) as Excel.Worksheet;
                    // The name is derived from "Main" but made unique within the workbook, since
                    // Excel rejects duplicate sheet names.
                    string nameUsed = ReportUtils.GetUniqueTaskSheetName(app.ActiveWorkbook, "Main");
                    worksheet.Name = nameUsed;

                    // Row 1 holds the headers, which is why data rows start at row 2.
                    SetupColumnHeaders(worksheet);

                    int rowCounter = 2;
                    // Numbers the criteria from 1 in report order; the number goes into column 1,
                    // ahead of the cells built for the item.
                    int scoreItemCounter = 1;
                    foreach (ReportOutputItem reportOutputItem in reportOutput.OutputItems)
                    {
                        List<CellInformation> cellsForThisReportItem = CreateReportItemCells(reportOutputItem, key);
                        // Inserting at index 0 shifts every other cell one column right, so the
                        // row lines up with the "#" header that SetupColumnHeaders writes first.
                        cellsForThisReportItem.Insert(0, new CellInformation()
                        {
                            Bold = false,
                            CellText = scoreItemCounter.ToString(),
                            BackgroundColor = null
                        });

                        // Excel column indexes are 1-based, so column colIndex takes list element
                        // colIndex - 1; for a row of 9 cells the loop writes columns 1 to 9.
                        for (int colIndex = 1; colIndex < cellsForThisReportItem.Count + 1; colIndex++)
                        {
                            CellInformation cellInformation = cellsForThisReportItem[colIndex - 1];
                            // Passing false means data cells never autofit their column; widths
                            // come only from CellSize, which data cells leave unset.
                            SetCell(worksheet, rowCounter, colIndex, cellInformation, false);

                            // Insert the hyperlink to the matching tasks if the settings say to do it
                            if (colIndex == 1
                                   && createTaskSheet
                                   && reportOutputItem.Score[key].Raw > 0)
                            {
                                // This worksheet is a worksheet showing the matching tasks only
                                Worksheet tasksWorksheet = reportUtils.CreateExcelTaskWorksheet(
                                    app,
                                    reportOutputItem.Score[key].MatchedTasks,
                                    reportOutputItem.Criteria.Name);

                                // Only the number cell in column 1 gets a link, and only when task
                                // sheets are enabled and the item matched something (Raw above
                                // zero); each such item gets its own task sheet from ReportUtils.
                                Range cellRange = worksheet.Cells[rowCounter, colIndex] as Range;
                                // The sheet name is wrapped in single quotes so the sub-address
                                // still resolves when the name contains spaces; the empty address
                                // makes the link point to a location inside the workbook.
                                cellRange.Hyperlinks.Add(cellRange, "", "'" + tasksWorksheet.Name + "'!A1", "", "");
                            }
                        }
                        rowCounter++;
                        scoreItemCounter++;
                    }

                    // Create a real Excel table out of the data, providing a better user experience
                    worksheet.ListObjects.Add(XlListObjectSourceType.xlSrcRange, worksheet.UsedRange, Type.Missing, XlYesNoGuess.xlYes, Type.Missing);
                    
                    // Select the main worksheet so that the focus is back on it
                    worksheet.Activate();
                }
                else
                {
                    error = true;
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                error = true;
            }

            // Excel is made visible even when building failed, so any workbook created before the
            // failure stays on screen.
            if (app != null)
                app.Visible = true;

            return !error;
        }

        /// <summary>
        /// This renderer doesn't have any output displays; this function will return null.
        /// </summary>
        /// <param name="outputDefinition">Not used in this function</param>
        /// <returns></returns>
        public System.Windows.Controls.UserControl DoOutputDisplay(OutputDefinition outputDefinition)
        {
            return null;
        }

        /// <summary>
        /// Display the output
        /// </summary>
        /// <returns></returns>
        public bool DoOutputFile(OutputDefinition outputDefinition)
        {
            bool error = false;

            try
            {
                // app may still reference an Excel process the user has since closed; touching it
                // then can raise a COM error, which the catch reports through lastError.
                if (app != null && app.ActiveWorkbook != null)
                {
                    OfficeUtils.ForceExcelToForeground(app);
                }
                else
                {
                    // Reached when no render has produced an instance, or when Excel has no active
                    // workbook.
                    lastError = "Excel is no longer available.  You may have already closed Excel.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                error = true;
            }

            return !error;
        }

        #region Helper Functions
        /// <summary>
        /// Get the score description range for a criteria and a color
        /// </summary>
        /// <param name="criteria"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        string GetRangeText(Criteria criteria, Color color)
        {
            // A color that matches none of the three background fields, or a grading type not
            // handled below, yields this empty string.
            string result = "";

            // Tri-state grading.  This one is a bit bizarre.
            if (criteria.Grading == GradingType.BooleanGrade)
            {
                // Colors are compared with ==, which also compares known-color identity; callers
                // pass the background fields themselves, so these comparisons match.
                if (color == greenBackground)
                {
                    result = "0";
                }
                if (color == yellowBackground)
                {
                    result = "N/A";
                }
                if (color == redBackground)
                {
                    result = "> 1";                    
                }
            }
            // HigherIsBetter grading has high values green: middle to 100% is green, and 0% to left is
            // red. LowerIsBetter grading is the reverse: 0% to left is green, and middle to 100% is red.
            if (criteria.Grading == GradingType.LowerIsBetter || criteria.Grading == GradingType.HigherIsBetter)
            {
                // Example with LeftValue 30, MiddleValue 70 and three colors: HigherIsBetter gives
                // green "70% - 100%", yellow "30% - 70%" and red "0% - 30%", while LowerIsBetter
                // gives green "0% - 30%", the same yellow and red "70% - 100%".
                if (color == greenBackground)
                {
                    if (criteria.Grading == GradingType.HigherIsBetter)
                    {
                        result = GetPercentString(criteria.MiddleValue) + " - 100%";
                    }
                    else
                    {
                        result = "0% - " + GetPercentString(criteria.LeftValue);
                    }
                }
                if (color == yellowBackground)
                {
                    // With only two score colors there is no yellow band, so its column shows
                    // "N/A", while green and red still split at LeftValue and MiddleValue.
                    if (criteria.ScoreColorCount == 2)
                    {
                        result = "N/A";
                    }
                    else
                    {
                        result = GetPercentString(criteria.LeftValue) + " - " + GetPercentString(criteria.MiddleValue);
                    }
                }
                if (color == redBackground)
                {
                    if (criteria.Grading == GradingType.HigherIsBetter)
                    {
                        result = "0% - " + GetPercentString(criteria.LeftValue);
                    }
                    else
                    {
                        result = GetPercentString(criteria.MiddleValue) + " - 100%";
                    }
                }
            }
            if (criteria.Grading == GradingType.Ideal)
            {
                double leftValue = criteria.LeftValue;
                double centerValue = criteria.MiddleValue;
                double rightValue = criteria.EndValue;

                // Ideal bands, with left 50, middle 10 and end 5 as an example: lower = 40
                // and upper = 60, so green reads "40%-60%". upperSuper = 65, so yellow reads
                // "35%-40%,60%-65%" and red reads "0%-35%,65%-100%".
                double lower = leftValue - centerValue;

                // These need to duplicate the calculations for the scoring
                // Otherwise you'll have slight mismatches (with 9.9999999 looking like 10 to you; to the computer it isn't that)
                double upper = leftValue + centerValue;
                // upperSuper is the outer edge of the upper yellow band, and lower - rightValue,
                // computed inline below, is the outer edge of the lower yellow band.
                double upperSuper = upper + rightValue;

                if (color == greenBackground)
                {
                    result = GetPercentString(lower) + "-" + GetPercentString(upper);
                }
                // With only two score colours, yellow has no band and shows "N/A", while red takes
                // both ranges outside green.
                if (criteria.ScoreColorCount > 2)
                {
                    if (color == yellowBackground)
                    {
                        result = GetPercentString(lower - rightValue) + "-" + GetPercentString(lower) + ","
                               + GetPercentString(upper) + "-" + GetPercentString(upperSuper);
                    }
                    if (color == redBackground)
                    {
                        result = "0%-" + GetPercentString(lower - rightValue) + ","
                               + GetPercentString(upperSuper) + "-100%";
                    }
                }
                else
                {
                    if (color == yellowBackground)
                    {
                        result = "N/A";
                    }
                    if (color == redBackground)
                    {
                        result = "0%-" + GetPercentString(lower) + ","
                               + GetPercentString(upper) + "-100%";
                    }
                }
            }
            if (criteria.Grading == GradingType.NoGrade)
            {
                result = "N/A";
            }

            return result;
        }

        /// <summary>
        /// Returns a percent as a string
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        string GetPercentString(double percent)
        {
            // Uses double.ToString with the current culture and no rounding, so 12.5 gives "12.5%"
            // under an English culture and "12,5%" under one with a comma decimal separator, and a
            // value such as 1/3 prints all its digits.
            return percent.ToString() + "%";
        }
        #endregion

        /// <summary>
        /// Create the cells to go into a worksheet for a report item
        /// </summary>
        /// <param name="reportOutputItem"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        List<CellInformation> CreateReportItemCells(ReportOutputItem reportOutputItem, string key)
        {
            // Builds the cells that follow the "#" column in header order: name, optional
            // description, score, matched count, the three range texts and optional task ids. The
            // Notes header gets no data cell, so that column stays empty.
            List<CellInformation> result = new List<CellInformation>();
            
            // GetScoreColor reports the band as a plain System.Drawing color; below it is mapped
            // to the pastel background and dark font pairs also used in the headers.
            Color color = ScoringHelper.GetScoreColor(reportOutputItem.Criteria, reportOutputItem.Score[key]);
            // Red font is the starting value, so a color other than Color.Red, Color.Yellow or
            // Color.Green is kept as returned and paired with the red font.
            Color fontColor = redForeground;

            #region Make the Excel colors look like the analyzer colors (Excel colors have some precedence)
            // Color equality includes the known-color identity, so only the named Color.Red
            // matches here, not an equal ARGB value built with FromArgb.
            if (color == Color.Red)
            {
                color = redBackground;
                fontColor = redForeground;
            }
            else
                if (color == Color.Yellow)
                {
                    color = yellowBackground;
                    fontColor = yellowForeground;
                }
                else if (color == Color.Green)
                {
                    color = greenBackground;
                    fontColor = greenForeground;
                }
            #endregion

            // The name is bolded for red rows whenever boldRedTasks is on, even when colorCells is
            // off.
            result.Add(new CellInformation()
            {
                CellText = reportOutputItem.Criteria.Name,
                Bold = boldRedTasks && color == redBackground
            });

            if (includeCriteriaDescriptions)
            {
                result.Add(new CellInformation()
                {
                    CellText = reportOutputItem.Criteria.Description,
                    Bold = false
                });
            }

            // The score is formatted with two decimals, so 0.5 becomes "0.50".
            CellInformation scoreCellInformation =
                new CellInformation()
                {
                    CellText = ScoringHelper.GetScoringValue(reportOutputItem.Criteria, reportOutputItem.Score[key]).ToString("f2"),
                    BackgroundColor = null,
                    ForegroundColor = null,
                    Bold = false
                };

            // Only the score cell is colored; without colorCells the name may still be bold, but
            // the score keeps Excel's default look.
            if (colorCells)
            {
                scoreCellInformation.BackgroundColor = color;
                scoreCellInformation.ForegroundColor = fontColor;

                if (boldRedTasks && color == redBackground)
                {
                    scoreCellInformation.Bold = true;
                }
            }

            
            result.Add(scoreCellInformation);

            // Matched is written as-is under the "# of Tasks" header.
            result.Add(new CellInformation()
            {
                    CellText = reportOutputItem.Score[key].Matched.ToString()
            });

            // Range texts are computed from the criteria alone and do not depend on this item's
            // score, so rows with identical criteria settings show identical bands.
            result.Add(new CellInformation()
            {
                CellText = GetRangeText(reportOutputItem.Criteria, greenBackground)
            });
            result.Add(new CellInformation()
            {
                CellText = GetRangeText(reportOutputItem.Criteria, yellowBackground)
            });
            result.Add(new CellInformation()
            {
                CellText = GetRangeText(reportOutputItem.Criteria, redBackground)
            });

            // IDs are joined with ", " into one cell, for example "3, 7, 12"; an empty list gives
            // an empty cell.
            if (includeMatchingTaskIds)
            {
                result.Add(new CellInformation()
                {
                    CellText = string.Join(", ", reportOutputItem.Score[key].MatchedIds.ConvertAll<string>((delegate(string p) { return p.ToString(); })).ToArray())
                });
            }

            return result;
        }

        /// <summary>
        /// This method sets up the columns for the worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        void SetupColumnHeaders(Excel.Worksheet worksheet)
        {
            // Cleared first because the list is a field reused across calls; without this, a
            // second scoresheet would write the previous headers again after the new ones.
            this.columnInformation.Clear();

            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = null,
                CellText = "#",
                Bold = true,
                AutoFit = true
            });

            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = null,
                CellText = "Criteria Name",
                Bold = true,
                AutoFit = true
            });

            // Description and Tasks Affected depend on the same flags that CreateReportItemCells
            // reads, which keeps header and data columns aligned.
            if (includeCriteriaDescriptions)
            {
                this.columnInformation.Add(new CellInformation()
                {
                    BackgroundColor = null,
                    CellText = "Description",
                    Bold = true,
                    AutoFit = false,
                    CellSize = 35
                });
            }

            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = null,
                CellText = "Your Score",
                Bold = true,
                AutoFit = true
            });

            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = null,
                CellText = "# of Tasks",
                Bold = true,
                AutoFit = true
            });

            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = greenBackground,
                ForegroundColor = greenForeground,
                CellText = "Green % Range",
                Bold = true,
                AutoFit = true
            });

            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = yellowBackground,
                ForegroundColor = yellowForeground,
                CellText = "Yellow % Range",
                Bold = true,
                AutoFit = true
            });

            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = redBackground,
                ForegroundColor = redForeground,
                CellText = "Red % Range",
                Bold = true,
                AutoFit = true
            });

            if (includeMatchingTaskIds)
            {
                this.columnInformation.Add(new CellInformation()
                {
                    BackgroundColor = null,
                    CellText = "Tasks Affected",
                    Bold = true,
                    AutoFit = false,
                    CellSize = 35
                });
            }

            // Notes is the last header and has no data counterpart, so it leaves a blank column of
            // width 35; it still falls inside the UsedRange that becomes the Excel table.
            this.columnInformation.Add(new CellInformation()
            {
                BackgroundColor = null,
                CellText = "Notes",
                Bold = true,
                AutoFit = false,
                CellSize = 35
            });

            // Writes headers to row 1 from column 1 onward through the overload without autofit,
            // so column widths change only where CellSize is set.
            for (int i = 1; i < this.columnInformation.Count + 1; i++)
            {
                CellInformation cellInformation = this.columnInformation[i - 1];
                SetCell(worksheet, 1, i, cellInformation);
            }
        }

        /// <summary>
        /// This method sets up an excel cell
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellInformation"></param>
        Range SetCell(Worksheet worksheet, int rowIndex, int columnIndex, CellInformation cellInformation)
        {
            // Shorthand that never autofits the column.
            return SetCell(worksheet, rowIndex, columnIndex, cellInformation, false);
        }

        /// <summary>
        /// This method sets up an excel cell
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="cellInformation"></param>
        /// <param name="autofit">autofit the column</param>
        Range SetCell(Worksheet worksheet, int rowIndex, int columnIndex, CellInformation cellInformation, bool autofit)
        {
            // Cells is 1-based in both row and column.
            Range cellRange = worksheet.Cells[rowIndex, columnIndex] as Range;
    
            cellRange.Value2 = cellInformation.CellText;

            // A null background leaves the cell's current fill. ToWin32 packs red into the low
            // byte, followed by green and then blue, which is the order Excel's Color property
            // expects.
            if (cellInformation.BackgroundColor != null)
            {
                cellRange.Interior.Color = System.Drawing.ColorTranslator.ToWin32(cellInformation.BackgroundColor.Value);
            }

            // Bold is written either way, so a cell that was bold from earlier formatting is reset
            // when the new info is not bold.
            if (cellInformation.Bold)
                cellRange.Font.Bold = true;
            else
                cellRange.Font.Bold = false;

            if (cellInformation.ForegroundColor != null)
                cellRange.Font.Color = System.Drawing.ColorTranslator.ToWin32(cellInformation.ForegroundColor.Value);

            // Autofitting acts on the whole column, so it sizes to every filled cell in that
            // column, not just this one.
            if (autofit)
                cellRange.EntireColumn.AutoFit();

            // ColumnWidth applies to the whole column, so a header with CellSize 35 fixes that
            // width for every row below it.
            if (cellInformation.CellSize != null)
                cellRange.ColumnWidth = cellInformation.CellSize;


            return cellRange;
        }
        #endregion

        #region Private Member Variables

        /// <summary>
        /// This is the report output
        /// </summary>
        ReportOutput reportOutput;
        
        /// <summary>
        /// The Excel application
        /// </summary>
        Microsoft.Office.Interop.Excel._Application app;
        
        /// <summary>
        /// This variable holds the column information settings for Excel.
        /// </summary>
        List<CellInformation> columnInformation = new List<CellInformation>();

        /// <summary>
        /// Placeholder for optional Excel arguments
        /// </summary>
        object missing = System.Type.Missing;

        /// <summary>
        /// Report helper used to create the task worksheets
        /// </summary>
        ReportUtils reportUtils = new ReportUtils();

        /// <summary>
        /// The last error that occurred
        /// </summary>
        string lastError = "";

        #region Excel settings variables
        /// <summary>
        /// All five options start true, matching GetDefaultSettings, and change only through
        /// LoadSettings.
        /// </summary>
        private bool createTaskSheet = true;
        private bool includeCriteriaDescriptions = true;
        private bool colorCells = true;
        private bool boldRedTasks = true;
        private bool includeMatchingTaskIds = true;
        #endregion

        #region Color settings
        /// <summary>
        /// Color setting for green font
        /// </summary>
        private Color greenForeground = Color.FromArgb(0, 97, 0);

        /// <summary>
        /// Color setting for green shade
        /// </summary>
        private Color greenBackground = Color.FromArgb(198, 239, 206);

        /// <summary>
        /// Color setting for yellow font
        /// </summary>
        private Color yellowForeground = Color.FromArgb(156, 101, 0);

        /// <summary>
        /// Color setting for yellow shade
        /// </summary>
        private Color yellowBackground = Color.FromArgb(255, 235, 156);

        /// <summary>
        /// Color setting for red font
        /// </summary>
        private Color redForeground = Color.FromArgb(156, 0, 6);

        /// <summary>
        /// Color setting for red shade
        /// </summary>
        private Color redBackground = Color.FromArgb(255, 199, 206);
        #endregion

        #endregion

        /// <summary>
        /// Created on first access and only appended to by RenderOutput, so entries from every
        /// successful key in every render call accumulate here.
        /// </summary>
        public List<OutputDefinition> FinalOutputs
        {
            get
            {
                if (_finalOutputs == null)
                    _finalOutputs = new List<OutputDefinition>();
                return _finalOutputs;
            }
        }
        List<OutputDefinition> _finalOutputs = null;
        
    }

    /// <summary>
    /// This class contains the information for a cell
    /// </summary>
    public class CellInformation
    {
        /// <summary>
        /// The cell text
        /// </summary>
        public string CellText { get; set; }
        
        /// <summary>
        /// The cell background color (leave null to leave there a default color)
        /// </summary>
        public Color? BackgroundColor { get; set; }
        
        /// <summary>
        /// The cell foreground (font color) -- leave it null for the default color
        /// </summary>
        public Color? ForegroundColor { get; set; }
        
        /// <summary>
        /// True to bold the font
        /// </summary>
        public bool Bold { get; set; }

        /// <summary>
        /// You can set a cell size
        /// </summary>
        public int? CellSize { get; set; }

        /// <summary>
        /// Autofit the column to the cell width
        /// </summary>
        public bool AutoFit { get; set; }
    }
}
