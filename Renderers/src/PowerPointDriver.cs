/*
 * Fills PowerPoint presentation templates with report data through Office interop and saves each
 * result as a new file. Initialize stores a template path and output directory; RenderOutput then
 * calls ProcessReport once for a comparison report or once per project key, and records each saved
 * file in FinalOutputs. ProcessReport opens the template read-only in a PowerPoint instance held
 * in the app field, picks a matrix, simple-list or comparison filler by report type, saves under a
 * unique name and quits. Each filler writes into template tables marked by brace tokens, then
 * SplitTableAcrossSlides moves rows that run past the slide bottom onto a new blank slide.
 * Rendering failures come back as a false return with LastError set.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GALDEVIOCommon;
using GALDEVIOInternal;
using GALDEVIOCommon.Objects;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using System.Diagnostics;

namespace Renderers
{
	/// <summary>
	/// One instance keeps the template path, the current PowerPoint application, the expanded
	/// tables and the finished outputs as fields, so state from one call is seen by the next.
	/// </summary>
	public class PowerPointDriver : IOutputRenderer
	{
		#region Class Members

		/// <summary>
		/// Template path from the TemplateFile setting. ProcessReport may replace it with the same
		/// name joined to the install folder when the given path does not exist, and later calls
		/// keep using that joined path.
		/// </summary>
		string fileName = "";
		/// <summary>
		/// Folder handed to GenerateUniqueFileName, so every saved presentation is written here.
		/// </summary>
		string outputDirectory = "";

		object missing = System.Type.Missing;
		object otrue = true;
		object ofalse = false;
		/// <summary>
		/// Tables whose token row ReplaceTextRange has already expanded; key and value are the same
		/// table, so it serves as a set. This class only adds to it, so a table is expanded at most
		/// once per driver instance.
		/// </summary>
		private Dictionary<PowerPoint.Table, PowerPoint.Table> processedTables = new Dictionary<PowerPoint.Table, PowerPoint.Table>();
		/// <summary>
		/// Path of the presentation saved by the latest ProcessReport call; RenderOutput reads it
		/// right after each call to fill FinalOutputs.
		/// </summary>
		private string outputFileName = "";
		/// <summary>
		/// Set by ProcessReport and DoOutputFile. ProcessReport quits it and sets it to null after
		/// saving; CopyBorder reads app.Version, so it must be non-null while tables are being
		/// split.
		/// </summary>
		private PowerPoint._Application app;

		#endregion

		#region IOutputRenderer

		public event OutputRequestDelegate OutputRequest;
		/// <summary>
		/// Message from the latest failure. Caught exceptions store their message followed by the
		/// stack trace.
		/// </summary>
		private string lastError = "";
		public string LastError { get { return lastError; } }
		public string ImageFileName { get { return "PowerPnt-64.png"; } }
		public string SmallImageFileName { get { return "powerpoint.png"; } }
		public string RendererName { get { return "PowerPoint"; } }
		public string Author { get { return Globals.Author; } }
		public string Company { get { return Globals.Author; } }
		public string Version { get { return Globals.Version; } }
		public bool RequiresOutput { get { return false; } }
		public bool CanCopy { get { return false; } }
		public bool CanPrint { get { return false; } }
		public string Id { get { return "{92E010F0-5618-4c00-B5B4-39D58A4E1894}"; } }

		/// <summary>
		/// Does nothing; CanCopy reports false for this renderer.
		/// </summary>
		public void DoCopy()
		{
		}

		/// <summary>
		/// Does nothing; CanPrint reports false for this renderer.
		/// </summary>
		public void DoPrint()
		{
		}

		/// <summary>
		/// True, so callers may open ShowCustomSettingsForm for this renderer.
		/// </summary>
		public bool HasCustomSettings
		{
			get { return true; }
		}

		/// <summary>
		/// Edits the TemplateFile and OutputDirectory entries through a dialog and reports whether
		/// they were changed.
		/// </summary>
		public bool ShowCustomSettingsForm(ref Dictionary<string, string> settings)
		{
			string templateDocument = "";
			// This local hides the outputDirectory field, so the dialog changes the settings
			// dictionary but not the driver's own state; Initialize has to be called to apply new
			// values.
			string outputDirectory = "";

			bool returnCode = false;
			// When a key is absent, TryGetValue sets the out value to null, replacing the empty
			// string, so the dialog opens with null.
			settings.TryGetValue("TemplateFile", out templateDocument);
			settings.TryGetValue("OutputDirectory", out outputDirectory);

			var settingsForm = new PowerPointDriverSettings();
			settingsForm.OutputDirectory = outputDirectory;
			settingsForm.TemplateDocument = templateDocument;
			var result = settingsForm.ShowDialog();

			// A false or null dialog result, as on cancel, leaves settings untouched and the
			// method returns false.
			if (result.GetValueOrDefault() && result.HasValue)
			{
				templateDocument = settingsForm.TemplateDocument;
				outputDirectory = settingsForm.OutputDirectory;

				settings["TemplateFile"] = settingsForm.TemplateDocument;
				settings["OutputDirectory"] = settingsForm.OutputDirectory;
				returnCode = true;
			}

			return returnCode;
		}

		/// <summary>
		/// Copies the two settings into the fields used by ProcessReport and always returns true. A
		/// missing TemplateFile key sets fileName to null, which ProcessReport later reports as no
		/// template defined.
		/// </summary>
		public bool Initialize(Dictionary<string, string> settings)
		{
			settings.TryGetValue("TemplateFile", out fileName);
			settings.TryGetValue("OutputDirectory", out outputDirectory);

			return true;
		}

		public bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalReportInformation)
		{
			// Checked before the installation test, so an empty report fails without touching
			// PowerPoint.
			if (reportOutput.OutputItems.Count() == 0)
			{
				lastError = "No report items to generate";
				return false;
			}

			bool returnCode = true;

			if (!OfficeUtils.IsPowerPointInstalled())
			{
				lastError = "Could not find a Microsoft PowerPoint installation";
				return false;
			}

			try
			{
				// A comparison report puts every project into one presentation, so ProcessReport
				// gets an empty key and one output is recorded whose input name joins all keys
				// with ", ".
				if (reportOutput.ReportTypeId == ReportTypeIds.ComparisonId)
				{
					if (!ProcessReport(reportOutput, ""))
					{
						return false;
					}

					finalReportInformation.FileName = outputFileName;
					FinalOutputs.Add(new OutputDefinition()
					{
						HasOutputFile = true,
						InputName = string.Join(", ", reportOutput.ProjectKeys.ToArray()),
						HasOutputDisplay = false,
						OutputFileName = outputFileName,
						DisplayName = RendererCommon.GetDisplayNames(reportOutput.ProjectKeys)
					});
				}
				else
            {
                // Each project key gets its own presentation. If one key fails the method returns
                // false at once, and outputs already added for earlier keys stay in FinalOutputs.
                foreach (var key in reportOutput.ProjectKeys)
                {
						if (!ProcessReport(reportOutput, key))
                    {
						return false;
                    }

						// Overwritten for each key, so after the loop it holds the last
						// presentation saved.
						finalReportInformation.FileName = outputFileName;
						FinalOutputs.Add(new OutputDefinition()
						{
							HasOutputFile = true,
							InputName = key,
							DisplayName = Path.GetFileNameWithoutExtension(key),
							HasOutputDisplay = false,
							OutputFileName = outputFileName
						});
					}
				}
			}
			catch (Exception ex)
			{
				lastError = ex.Message + Environment.NewLine + ex.StackTrace;
				returnCode = false;
			}

			return returnCode;
		}

        /// <summary>
        /// Produces one presentation: resolves the template path, opens it, fills it for the report
        /// type and key, saves it as outputFileName and quits PowerPoint. Returns false with
        /// lastError set on failure; a filler that fails still has its file saved first.
        /// </summary>
        private bool ProcessReport(ReportOutput reportOutput, string key)
        {
            bool hasErrors = false;


            // A template not found as given is tried relative to the install folder, so
            // "Templates\a.ppt" becomes that folder joined with it. A null or empty path fails
            // before any lookup, and an absolute path comes back unchanged from Path.Combine, so
            // it fails on the second check.
            if (!File.Exists(fileName))
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    lastError = "No output template file defined.";
                    return false;
                }
                fileName = Path.Combine(Win32Helper.GetGALDEVIOLocation(), fileName);
                if (!File.Exists(fileName))
                {
                    lastError = "Unable to locate template file " + fileName;
                    return false;
                }
            }

            app = OfficeUtils.GetPowerPointInstance();
            // hasErrors starts false and is set true only when no instance was obtained. That is
            // why the method returns its negation.
            if (hasErrors == false && app != null)
            {
                app.Visible = Office.MsoTriState.msoTrue;


                // Opened with ReadOnly true, Untitled false and WithWindow false; the template
                // file is not edited in place, and the filled copy is written only by SaveAs
                // below.
                PowerPoint.Presentation presentation = app.Presentations.Open(fileName, Office.MsoTriState.msoTrue,
                                                                              Office.MsoTriState.msoFalse, Office.MsoTriState.msoFalse);
                // Built from the template's name and extension inside outputDirectory.
                outputFileName = RendererCommon.GenerateUniqueFileName(fileName, outputDirectory, Path.GetExtension(fileName));

                if (presentation == null)
                {
                    lastError = "Error opening presentation template: " + fileName;
                    app.Quit();
                    return false;
                }

                bool success = false;

                // Unknown report type IDs are rejected before any filling, closing the
                // presentation and quitting PowerPoint first.
                if (ReportTypeIds.ReportType.ContainsKey(reportOutput.ReportTypeId) == false)
                {
                    lastError = "Unsupported report type of ID: " + reportOutput.ReportTypeId;
                    presentation.Close();
                    app.Quit();
                    return false;
                }

                InternalReportType reportType = ReportTypeIds.ReportType[reportOutput.ReportTypeId];

                // Comparison fills one presentation for all projects, so only the matrix and
                // simple-list fillers take the key.
                switch (reportType)
                {
                    case InternalReportType.Matrix:
                        success = ProcessMatrixReport(presentation, reportOutput, key);
                        break;

                    case InternalReportType.SimpleList:
                        success = ProcessSimpleReport(presentation, reportOutput, key);
                        break;

                    case InternalReportType.Comparison:
                        success = ProcessComparisonReport(presentation, reportOutput);
                        break;

                    default:
                        lastError = "Report type " + reportOutput.ReportTypeId + " is not supported by this output driver.";
                        presentation.Close();
                        app.Quit();
                        return false;
                }

                // Saved with EmbedTrueTypeFonts on. This runs even when the filler returned false,
                // so a partly filled file can remain at outputFileName.
                presentation.SaveAs(outputFileName,
                                    PowerPoint.PpSaveAsFileType.ppSaveAsPresentation,
                                    Office.MsoTriState.msoTrue);
                presentation.Close();
                app.Quit();
                app = null;


                if (success == false)
                    return false;
            }
            else
            {
                hasErrors = true;
                lastError = "Unable to connect to PowerPoint instance";
            }

            return !hasErrors;
        }

        /// <summary>
        /// Expands a table cell whose whole text is "{scoringmatrix}", in any letter case, into a
        /// matrix: one appended column per item with ColumnNumber above 0 and one appended row per
        /// item with RowNumber above 0, each ordered by that number. Headers take criteria names;
        /// each inner cell counts the row item's MatchedIds for this key that also occur in the
        /// column item's. Returns false with lastError set if anything throws.
        /// </summary>
        private bool ProcessMatrixReport(PowerPoint.Presentation presentation, ReportOutput reportOutput, string key)
        {
            bool returnCode = true;
            try
            {
                List<PowerPoint.Shape> processedShapes = new List<PowerPoint.Shape>();
                foreach (var slide in presentation.Slides)
                {
                    var s = (PowerPoint.Slide)slide;
                    foreach (PowerPoint.Shape shape in s.Shapes)
                    {
                        if (shape.HasTable == MsoTriState.msoTrue)
                    {
                        foreach (PowerPoint.Row row in shape.Table.Rows)
                        {
                            foreach (PowerPoint.Cell cell in row.Cells)
                            {

                                if (cell.Shape.HasTextFrame == MsoTriState.msoTrue)
                                {
                                    char[] charsToTrim = { '{', '}' };
                                    if (cell.Shape.TextFrame.TextRange.Text != null && cell.Shape.TextFrame.TextRange.Text.StartsWith("{") && cell.Shape.TextFrame.TextRange.Text.EndsWith("}"))
                                    {
                                        PowerPoint.TextRange txtRng = cell.Shape.TextFrame.TextRange;
                                        string trimmedText = txtRng.Text.Trim(charsToTrim).ToLower();
                                        if (trimmedText == "scoringmatrix")
                                        {
                                            PowerPoint.Table table = shape.Table;
                                            processedShapes.Add(shape);


                                            // An item with both numbers above 0 appears as a row
                                            // and as a column.
                                            List<ReportOutputItem> columnOutputs = reportOutput.OutputItems.Where(p => p.ColumnNumber > 0).OrderBy(p => p.ColumnNumber).ToList();
                                            List<ReportOutputItem> rowOutputs = reportOutput.OutputItems.Where(p => p.RowNumber > 0).OrderBy(p => p.RowNumber).ToList();

                                            // Clears the token so the corner cell is left blank.
                                            cell.Shape.TextFrame.TextRange.Text = "";

                                            foreach (var columnOutput in columnOutputs)
                                            {
                                                // Index -1 appends the column at the right edge; its
                                                // first-row cell holds the header.
                                                PowerPoint.Column clm = table.Columns.Add(-1);
                                                clm.Cells[1].Shape.TextFrame.TextRange.Text = columnOutput.Criteria.Name;
                                            }

                                            foreach (var rowOutput in rowOutputs)
                                            {
                                                // Cell 1 holds the row header, so scores start at
                                                // cell 2 and follow columnOutputs in order.
                                                int currentCellIdx = 1;
                                                PowerPoint.Row newRow = table.Rows.Add(-1);
                                                newRow.Cells[1].Shape.TextFrame.TextRange.Text = rowOutput.Criteria.Name;
                                                foreach (var columnOutput in columnOutputs)
                                                {
                                                    currentCellIdx++;
                                                    var ids = rowOutput.Score[key].MatchedIds;
                                                    // For example, row ids 1, 2, 3 and column ids 2, 3,
                                                    // 4 give "2". Ids are taken from the row side, so a
                                                    // repeated row id is counted each time it matches.
                                                    var itemsInBoth = ids.Where(v => columnOutput.Score[key].MatchedIds.Contains(v)).ToList();
                                                    newRow.Cells[currentCellIdx].Shape.TextFrame.TextRange.Text = itemsInBoth.Count.ToString();
                                                }
                                            }
                                        }
                                    }
                                }


                            }
                        }
                    }
                    }


                    // Runs once per slide over all matrix tables gathered so far. A table already
                    // split ends above the slide bottom, so GetRowOverFlowIndex gives 0 and it is
                    // left alone.
                    foreach (var shape in processedShapes)
                    {
                        SplitTableAcrossSlides(presentation, shape);
                    }

                }


            }
            catch (Exception ex)
            {
                returnCode = false;
                lastError = ex.Message + Environment.NewLine + ex.StackTrace;
            }
            return returnCode;
        }

        /// <summary>
        /// Expands the "{scoringmatrix}" cell into a criteria-by-project grid: one column per
        /// project key in the first output item's FullScoresByProject, and one row per output item
        /// headed by its criteria name. RenderOutput has already rejected an empty OutputItems, so
        /// index 0 exists. Returns false with lastError set if anything throws, such as a project
        /// key missing from a later item.
        /// </summary>
        private bool ProcessComparisonReport(PowerPoint.Presentation presentation, ReportOutput reportOutput)
        {
            bool returnCode = true;
            try
            {
                List<PowerPoint.Shape> processedShapes = new List<PowerPoint.Shape>();
                foreach (var slide in presentation.Slides)
                {
                    var s = (PowerPoint.Slide)slide;
                    foreach (PowerPoint.Shape shape in s.Shapes)
                    {
                        if (shape.HasTable == MsoTriState.msoTrue)
                        {
                            foreach (PowerPoint.Row row in shape.Table.Rows)
                            {
                                foreach (PowerPoint.Cell cell in row.Cells)
                                {

                                    if (cell.Shape.HasTextFrame == MsoTriState.msoTrue)
                                    {
                                        char[] charsToTrim = { '{', '}' };
                                        if (cell.Shape.TextFrame.TextRange.Text != null && cell.Shape.TextFrame.TextRange.Text.StartsWith("{") && cell.Shape.TextFrame.TextRange.Text.EndsWith("}"))
                                        {
                                            PowerPoint.TextRange txtRng = cell.Shape.TextFrame.TextRange;
                                            string trimmedText = txtRng.Text.Trim(charsToTrim).ToLower();
                                            if (trimmedText == "scoringmatrix")
                                            {
                                                PowerPoint.Table table = shape.Table;
                                                processedShapes.Add(shape);
                                                cell.Shape.TextFrame.TextRange.Text = "";

                                                //Add the project names (the keys in the score dictionary).
                                                List<string> projectNames = new List<string>();
                                                foreach (string projectName in (reportOutput.OutputItems[0].FullScoresByProject).Keys)
                                                {
                                                    projectNames.Add(projectName);
                                                }

                                                foreach (string projectName in projectNames)
                                                {
                                                    PowerPoint.Column clm = table.Columns.Add(-1);
                                                    // Path.GetFileName drops folders, so a key
                                                    // "C:\p\alpha.prj" heads its column as "alpha.prj".
                                                    clm.Cells[1].Shape.TextFrame.TextRange.Text = Path.GetFileName(projectName);
                                                }

                                                foreach (ReportOutputItem rowOutput in reportOutput.OutputItems)
                                                {
                                                    int currentCellIdx = 1;
                                                    //First column has the criteria names.
                                                    PowerPoint.Row newRow = table.Rows.Add(-1);
                                                    newRow.Cells[currentCellIdx].Shape.TextFrame.TextRange.Text = rowOutput.Criteria.Name;
                                                    currentCellIdx++;
                                                    foreach (string projectName in projectNames)
                                                    {
                                                        List<Score> fullScoreListForProject = (rowOutput.FullScoresByProject)[projectName];
                                                        foreach (Score fullScore in fullScoreListForProject)
                                                        {
                                                            // Each score whose CriteriaId equals the row's
                                                            // FilterId goes into the next cell with one decimal,
                                                            // so 4.56 becomes "4.6". The cell index moves only
                                                            // on a match, so each project needs exactly one
                                                            // matching score; with none, later projects shift
                                                            // left, and with two, an extra cell is taken.
                                                            if (fullScore.CriteriaId == rowOutput.Criteria.FilterId)
                                                            {
                                                                newRow.Cells[currentCellIdx].Shape.TextFrame.TextRange.Text = fullScore.Raw.ToString("f1");
                                                                currentCellIdx++;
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

                // Runs once after all slides, over every table that held the token.
                foreach (var shape in processedShapes)
                {
                    SplitTableAcrossSlides(presentation, shape);
                }

            }
            catch (Exception ex)
            {
                returnCode = false;
                lastError = ex.Message + Environment.NewLine + ex.StackTrace;
            }
            return returnCode;
        }

		/// <summary>
		/// Fills a simple-list template: every text shape and every table cell is passed to
		/// ReplaceTextRange with a lookup of output items by criteria name, then each table is
		/// checked for overflow and split. Returns false with lastError set if anything throws.
		/// </summary>
		private bool ProcessSimpleReport(PowerPoint.Presentation presentation, ReportOutput reportOutput, string key)
		{
			try
			{
				List<PowerPoint.Shape> processedShapes = new List<PowerPoint.Shape>();
				// ToDictionary throws when two items share a criteria name; the catch below then
				// fails the report.
				Dictionary<string, ReportOutputItem> outputCriteria = reportOutput.OutputItems.ToDictionary(p => p.Criteria.Name, p => p);

				foreach (var slide in presentation.Slides)
				{
					var s = (PowerPoint.Slide)slide;
					foreach (PowerPoint.Shape shape in s.Shapes)
					{
						if (shape.HasTable == MsoTriState.msoTrue)
						{
							// Every table is added, tokenized or not; one that fits gets 0 from
							// GetRowOverFlowIndex and is left as is.
							processedShapes.Add(shape);
							foreach (PowerPoint.Row row in shape.Table.Rows)
							{
								foreach (PowerPoint.Cell cell in row.Cells)
								{

									if (cell.Shape.HasTextFrame == MsoTriState.msoTrue)
									{
										PowerPoint.TextRange txtRng = cell.Shape.TextFrame.TextRange;
										ReplaceTextRange(txtRng, reportOutput, outputCriteria, shape, key);
									}
								}
							}
						}

						// Plain text shapes take only the colon form; ReplaceTextRange returns at
						// once for a colon-less token outside a table.
						if (shape.HasTextFrame == MsoTriState.msoTrue)
						{
							PowerPoint.TextRange textRange = shape.TextFrame.TextRange;
							ReplaceTextRange(textRange, reportOutput, outputCriteria, shape, key);
						}
					}
				}

				foreach (var shape in processedShapes)
				{
					SplitTableAcrossSlides(presentation, shape);
				}
			}
			catch (Exception ex)
			{
				lastError = ex.Message + Environment.NewLine + ex.StackTrace;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Walks row heights down from the shape's top edge, through the last row. When row n would
		/// pass the slide's bottom, it returns n; otherwise it returns 0. For example, with the top
		/// at 100, rows 50 high and a slide height of 540, rows 1–8 end at 500. Row 9 would end at
		/// 550, so the method returns 9. A first row that passes the bottom also gives 0. A result
		/// of 0 means no split.
		/// </summary>
		private int GetRowOverFlowIndex(PowerPoint.Shape shape, PowerPoint.Presentation presentation)
		{
			int returnValue = 0;
			float slideHeight;
			float shapeTop;
			bool overFlow = false;

			// Get height of slide
			slideHeight = presentation.PageSetup.SlideHeight;
			shapeTop = shape.Top;



			// Iterate over the rows to find which row, if any, runs past the edge of the slide
			for (returnValue = 1; returnValue <= shape.Table.Rows.Count; returnValue++)
			{
				if (shapeTop + shape.Table.Rows[returnValue].Height > slideHeight)
				{
					overFlow = true;
					break;
				}

				shapeTop += shape.Table.Rows[returnValue].Height;
			}


			// The Rows[] index is 1-based, and the offending row is the first one to move; when that
			// is the first row, nothing would stay on this slide, so there is no split
			if (!overFlow || returnValue == 1)
				returnValue = 0;

			// returnValue is now the index of the first Row to move to a new Slide
			// or zero to indicate no need to copy to a second Slide

			return returnValue;
		}

		/// <summary>
		/// Builds a table on the given slide holding rows rowIndex through the last of the source,
		/// so 12 rows with rowIndex 9 gives 4 rows. It is placed at the source's left, top and
		/// width with height 0, and each row's height is then set from its source row. Text moves
		/// through the clipboard with Copy and Paste, which replaces the clipboard's contents.
		/// </summary>
		private void CopyToNewTable(PowerPoint.Slide slide, PowerPoint.Shape shape, int rowIndex)
		{
			PowerPoint.Shape newTable;

			newTable = slide.Shapes.AddTable(shape.Table.Rows.Count - rowIndex + 1, shape.Table.Columns.Count, shape.Left, shape.Top, shape.Width, 0);

			// Copy to as many rows as there are in newTable
			for (int j = 1; j < newTable.Table.Rows.Count + 1; j++)
			{
				// Need to iterate the cells in the row
				for (int i = 1; i < newTable.Table.Columns.Count + 1; i++)
				{
                    // Row j of the new table maps to source row rowIndex + j - 1, so j = 1 reads
                    // row rowIndex.
                    PowerPoint.Cell sourceCell = shape.Table.Cell(rowIndex + j - 1, i);
                    PowerPoint.Cell destCell = newTable.Table.Cell(j, i);

					sourceCell.Shape.TextFrame.TextRange.Copy();
					destCell.Shape.TextFrame.TextRange.Paste();

					// After pasting, bold, italic, font name, size and script settings are set
					// from the whole source range.
					destCell.Shape.TextFrame.TextRange.Font.Bold = sourceCell.Shape.TextFrame.TextRange.Font.Bold;
					destCell.Shape.TextFrame.TextRange.Font.Italic = sourceCell.Shape.TextFrame.TextRange.Font.Italic;
					destCell.Shape.TextFrame.TextRange.Font.Name = sourceCell.Shape.TextFrame.TextRange.Font.Name;
					destCell.Shape.TextFrame.TextRange.Font.Size = sourceCell.Shape.TextFrame.TextRange.Font.Size;
					destCell.Shape.TextFrame.TextRange.Font.Subscript = sourceCell.Shape.TextFrame.TextRange.Font.Subscript;
					destCell.Shape.TextFrame.TextRange.Font.Superscript = sourceCell.Shape.TextFrame.TextRange.Font.Superscript;

					// Cell fill colors are copied by RGB value.
					destCell.Shape.Fill.BackColor.RGB = sourceCell.Shape.Fill.BackColor.RGB;
					destCell.Shape.Fill.ForeColor.RGB = sourceCell.Shape.Fill.ForeColor.RGB;

					CopyBorders(sourceCell, destCell);

					// Set inside the cell loop, so each column width is written once per row with
					// the same value.
					newTable.Table.Columns[i].Width = shape.Table.Columns[i].Width;
				}

				newTable.Table.Rows[j].Height = shape.Table.Rows[rowIndex + j - 1].Height;
			}

		}

		/// <summary>
		/// Copies all four borders of one cell, each side through CopyBorder.
		/// </summary>
		private void CopyBorders(PowerPoint.Cell sourceCell, PowerPoint.Cell destCell)
		{
			CopyBorder(sourceCell, destCell, PowerPoint.PpBorderType.ppBorderBottom);
			CopyBorder(sourceCell, destCell, PowerPoint.PpBorderType.ppBorderLeft);
			CopyBorder(sourceCell, destCell, PowerPoint.PpBorderType.ppBorderRight);
			CopyBorder(sourceCell, destCell, PowerPoint.PpBorderType.ppBorderTop);
		}

		/// <summary>
		/// Border copying is skipped entirely when app.Version is "11.0"; for any other version
		/// string all six border properties are copied. app has to be non-null here, which holds
		/// while ProcessReport is running.
		/// </summary>
		private void CopyBorder(PowerPoint.Cell sourceCell, PowerPoint.Cell destCell, PowerPoint.PpBorderType borderType)
		{
			// Test for PowerPoint version running
			if (app.Version != "11.0")
			{
				destCell.Borders[borderType].BackColor.RGB = sourceCell.Borders[borderType].BackColor.RGB;
				destCell.Borders[borderType].ForeColor = sourceCell.Borders[borderType].ForeColor;
				destCell.Borders[borderType].Style = sourceCell.Borders[borderType].Style;
				destCell.Borders[borderType].Transparency = sourceCell.Borders[borderType].Transparency;
				destCell.Borders[borderType].Visible = sourceCell.Borders[borderType].Visible;
				destCell.Borders[borderType].Weight = sourceCell.Borders[borderType].Weight;
			}
		}

		/// <summary>
		/// Moves the rows that run past the slide bottom onto a new blank slide inserted right
		/// after the table's slide. Each call makes at most one split; the copied table on the new
		/// slide is not measured again here.
		/// </summary>
		private void SplitTableAcrossSlides(PowerPoint.Presentation presentation, PowerPoint.Shape shape)
		{
			int rowOverFlowIndex = GetRowOverFlowIndex(shape, presentation);

			if (rowOverFlowIndex > 0)
			{
				PowerPoint.Slide newSlide;
				// The table shape's parent is the slide holding it; its SlideIndex places the new
				// slide right after.
				PowerPoint.Slide currentSlide = shape.Parent as PowerPoint.Slide;
				
				newSlide = presentation.Slides.Add(currentSlide.SlideIndex + 1, PowerPoint.PpSlideLayout.ppLayoutBlank);
				CopyToNewTable(newSlide, shape, rowOverFlowIndex);

				// Delete the Rows in shape that were copied to the new Slide
				for (int i = shape.Table.Rows.Count; i > rowOverFlowIndex - 1; i--)
				{
					// Deletes from the last row upward so lower indices stay valid; with 12 rows
					// and index 9 it deletes 12, 11, 10 and 9, leaving 8.
					shape.Table.Rows[i].Delete();
				}

			}
		}

		/// <summary>
		/// Replaces one brace token. "{Criteria:Section}" is replaced by that criteria's field
		/// text, and an unknown criteria leaves the text as is. A token without a colon inside a
		/// table expands that table: its braced cells become a field list and the row holding this
		/// token gets one row per output item. Null, empty or not fully braced text is left alone.
		/// </summary>
		private void ReplaceTextRange(PowerPoint.TextRange textRange, ReportOutput reportOutput, Dictionary<string, ReportOutputItem> outputCriteria, PowerPoint.Shape shape, string key)
		{
			if (textRange != null)
				if (textRange.Text != null)
					if (textRange.Text.Length > 0)
					{
						if (ReportTypeIds.ReportType.ContainsKey(reportOutput.ReportTypeId) == false)
						{
							lastError = "Unsupported report type of ID: " + reportOutput.ReportTypeId;
							return;
						}

						InternalReportType reportType = ReportTypeIds.ReportType[reportOutput.ReportTypeId];

						char[] charsToTrim = { '{', '}' };
						string text = textRange.Text;
						if (text.StartsWith("{") && text.EndsWith("}"))
						{
							int colonIndex = text.IndexOf(":");
							if (colonIndex > -1)
							{
								// Trim removes braces only at the ends, so "{Speed:Score}" gives
								// criteria "Speed" and section "Score".
								String criteriaName = text.Substring(0, colonIndex).Trim(charsToTrim);
								String sectionName = text.Substring(colonIndex + 1, text.Length - colonIndex - 1).Trim(charsToTrim);

								if (outputCriteria.ContainsKey(criteriaName))
								{
									ReportOutputItem output = outputCriteria[criteriaName];
									textRange.Text = RendererCommon.GetFieldText(sectionName, reportType, output, key);
								}
							}
							else
							{
								List<String> fields = new List<String>();
								if (shape.HasTable == MsoTriState.msoTrue)
								{
									//Add each row to a processed collection so replacing
									//tokens with text doesn't cause the report to be replaced
									//multiple times.
									if (processedTables.ContainsKey(shape.Table))
									{
										return;
									}
									else
									{
										processedTables.Add(shape.Table, shape.Table);
									}

									foreach (PowerPoint.Row row in shape.Table.Rows)
									{
										foreach (PowerPoint.Cell cell in row.Cells)
										{
											if (cell.Shape.HasTextFrame == MsoTriState.msoTrue)
											{
												if (cell.Shape.TextFrame.TextRange.Text != null
													&& cell.Shape.TextFrame.TextRange.Text.StartsWith("{")
													&& cell.Shape.TextFrame.TextRange.Text.EndsWith("}"))
												{
													// Fields are gathered row by row across the whole
													// table, braces trimmed; field i is later written to
													// cell i of each filled row, so the field count must
													// not exceed the column count.
													fields.Add(cell.Shape.TextFrame.TextRange.Text.Trim(charsToTrim));
												}
											}
										}
									}
								}
								else
								{
									return;
								}

								// rowIdx counts rows up to the first one holding a cell whose text
								// equals this token, braces included; once found is true, later
								// rows no longer advance it.
								int rowIdx = 1;
								bool found = false;
								foreach (PowerPoint.Row row in shape.Table.Rows)
								{
									foreach (PowerPoint.Cell cell in row.Cells)
									{
										if (cell.Shape.HasTextFrame == MsoTriState.msoTrue
											&& cell.Shape.TextFrame.HasText == MsoTriState.msoTrue
											&& cell.Shape.TextFrame.TextRange.Text == textRange.Text)
										{
											found = true;
											break;
										}
									}
									if (!found
										)
									{
										rowIdx++;
									}
								}

								// A token matched in no cell leaves the table unchanged, though it
								// stays marked in processedTables.
								if (!found)
								{
									return;
								}

								bool onFirstRow = true;
								// The first item fills the token row in place; each later item
								// goes into a row appended at the bottom. For example, a token in
								// row 2 with three items fills row 2, then appends two rows.
								foreach (var output in reportOutput.OutputItems)
								{
									PowerPoint.Row row = null;
									if (onFirstRow)
									{
										row = shape.Table.Rows[rowIdx];
										onFirstRow = false;
									}
									else
									{
										row = shape.Table.Rows.Add(-1);
									}


									int cellIdx = 1;
									foreach (string field in fields)
									{
										var cell = row.Cells[cellIdx];
										cell.Shape.TextFrame.TextRange.Text = RendererCommon.GetFieldText(field, reportType, output, key);
										cellIdx++;
									}

								}
							}
						}
					}
		}


		/// <summary>
		/// Returns null; RenderOutput marks every output with HasOutputDisplay false.
		/// </summary>
		public System.Windows.Controls.UserControl DoOutputDisplay(GALDEVIOCommon.Objects.OutputDefinition outputDefinition)
		{
			return null;
		}

		/// <summary>
		/// Opens a saved presentation with ReadOnly false and shows it through NewWindow, leaving
		/// PowerPoint running. Returns false only when no instance is found; a null presentation
		/// still returns true.
		/// </summary>
		public bool DoOutputFile(OutputDefinition outputDefinition)
		{
			bool returnValue = true;

			app = OfficeUtils.GetPowerPointInstance();
			if (app == null)
			{
				lastError = "Error connecting to PowerPoint";
				return false;
			}

			app.Visible = Office.MsoTriState.msoTrue;

			PowerPoint.Presentation presentation = app.Presentations.Open(outputDefinition.OutputFileName,
																		  Office.MsoTriState.msoFalse,
																		  Office.MsoTriState.msoFalse,
																		  Office.MsoTriState.msoFalse);

			if (presentation != null)
			{
				presentation.NewWindow();
			}

			return returnValue;
		}

		public bool HasDefaultSettings
		{
			get { return true; }
		}

		/// <summary>
		/// Defaults for a report type ID: its bundled template path and the document output folder.
		/// An ID with no template gives an empty TemplateFile, which ProcessReport reports as no
		/// template defined.
		/// </summary>
		public Dictionary<string, string> GetDefaultSettings(string reportId)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			settings.Add("TemplateFile", GetDefaultTemplate(reportId));
			settings.Add("OutputDirectory", Win32Helper.GetGALDEVIODocumentOutputLocation());

			return settings;
		}

		private List<OutputDefinition> finalOutputs;
		/// <summary>
		/// Created on first read, and this class only appends to it, so outputs from every
		/// RenderOutput call on this instance accumulate here.
		/// </summary>
		public List<OutputDefinition> FinalOutputs
		{
			get
			{
				if (finalOutputs == null)
				{
					finalOutputs = new List<OutputDefinition>();
				}
				return finalOutputs;
			}
		}

		/// <summary>
		/// Maps a report type ID to a template in a per-type PowerPoint subfolder under the install
		/// folder's Templates directory; other IDs yield an empty string. The local fileName hides
		/// the field of the same name.
		/// </summary>
		private string GetDefaultTemplate(string reportId)
		{
			string fileName = "";

			if (reportId == GALDEVIOInternal.ReportTypeIds.SimpleListId)
			{
				fileName = System.IO.Path.Combine(Win32Helper.GetGALDEVIOLocation(), @"Templates\" + @"Simple List\PowerPoint" + @"\Simple-List-Report-Template-Style-1.ppt");
			}
			else if (reportId == GALDEVIOInternal.ReportTypeIds.MatrixId)
			{
				fileName = System.IO.Path.Combine(Win32Helper.GetGALDEVIOLocation(), @"Templates\" + @"Matrix\PowerPoint" + @"\Matrix-Report-Template-Style-1.ppt");
			}
			else if (reportId == GALDEVIOInternal.ReportTypeIds.ComparisonId)
			{
				fileName = System.IO.Path.Combine(Win32Helper.GetGALDEVIOLocation(), @"Templates\" + @"Comparison\PowerPoint" + @"\Comparison-Report-Template-Style-1.ppt");
			}

			return fileName;
		}

		#endregion
	}
}
