/*
 * Writes task lists into Excel worksheets and Word tables, and provides the cell, border and
 * sheet-name helpers used while building reports. CreateExcelTaskWorksheet makes a sheet name
 * unique within the active workbook and adds the sheet after the active one. It then calls
 * AddTaskInfoToSheet once per task, which writes a header row once and then one row per task
 * through AddTaskItemToSheet. CreateWordTaskTable builds an eight-column table at the current
 * selection and can bookmark it. It fills the title, header and task rows, then appends a
 * hyperlink at the end of the document. The missing, otrue and ofalse fields are objects because
 * the Word interop methods take their optional arguments as object by ref.
 */
namespace GALDEVIOInternal
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Windows;
	using Microsoft.Office.Interop.Excel;
	using Microsoft.Office.Interop.Word;
	using GALDEVIOCommon;
	
	/// <summary>
	/// Utility class for report generation.
	/// </summary>
	public class ReportUtils
	{
		/// <summary>
		/// Stores an instance of the type missing to pass in query parameters
		/// too.
		/// </summary>
		private object missing = Type.Missing;

		/// <summary>
		/// Stores the true value to pass in query parameters to Office APIs.
		/// </summary>
		private object otrue = true;

		/// <summary>
		/// Stores the false value to pass in query parameters to Office APIs.
		/// </summary>
		private object ofalse = false;
	
		#region Public Properties

		/// <summary>
		/// Gets or sets the last error that was reported.
		/// </summary>
		public string LastError { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether the class has reported a
		/// failure.
		/// </summary>
		public bool HadError { get; set; }

		#endregion
	
		#region Public Static Methods

		/// <summary>
		/// Adds a new worksheet with a unique name to the active workbook and
		/// fills it with the task information.
		/// </summary>
		/// <param name="app">Excel application to work with.</param>
		/// <param name="taskInformation">Tasks to write to the sheet.</param>
		/// <param name="worksheetName">Requested name of the worksheet.</param>
		/// <returns>The worksheet.</returns>
		public Worksheet CreateExcelTaskWorksheet(Microsoft.Office.Interop.Excel._Application app, List<TaskInformation> taskInformation, string worksheetName)
		{
			// Both public build methods clear LastError and HadError first, so after a call these
			// describe only that call.
			ResetError();

			string newWorksheetName = LegalSheetName(worksheetName);
			
			// Names are compared case-insensitively by SheetNameExists. Suffixes build on each
			// other rather than replacing one another: if "Tasks" and "Tasks1" both exist, the
			// loop tries "Tasks1" and then "Tasks12".
			int count = 1;
			while (SheetNameExists(app.ActiveWorkbook, newWorksheetName))
			{
				// Trim the worksheet name so we have room to append a number
				if (newWorksheetName.Length + count.ToString().Length > 31)
				{
					// Keeps the name within 31 characters once the suffix is added. A 31-character
					// name with count 1 is cut to 29 characters and gets "1" (30 characters). The
					// next pass appends "2" without trimming (31). The pass after that cuts back
					// to 29 and appends "3".
					int length = 30 - count.ToString().Length;
					newWorksheetName = newWorksheetName.Substring(0, length);
				}

				newWorksheetName += count.ToString();
				count ++;
			}

			// Sheets.Add takes Before, After, Count and Type. Passing the active sheet as After
			// puts the new sheet right after it; when there is no active sheet, Missing leaves the
			// placement to Excel.
			Worksheet worksheet = app.ActiveWorkbook.Sheets.Add(
				missing,
				app.ActiveWorkbook.ActiveSheet ?? missing,
				missing,
				missing) as Worksheet;
			// Excel rejects a sheet name already used in any letter case, which the loop above has
			// ruled out for this workbook.
			worksheet.Name = newWorksheetName;

			// rowIndex counts tasks from 1. AddTaskInfoToSheet writes the header on row 1 when
			// rowIndex is 1 and writes each task at rowIndex + 1, so task n lands on sheet row n +
			// 1. With an empty task list no header is written and the sheet stays blank.
			int rowIndex = 1;
			foreach (TaskInformation task in taskInformation)
			{
				this.AddTaskInfoToSheet(worksheet, rowIndex, task);
				rowIndex ++;
			}

			// Autofit the first column since it tends to have a long piece of
			// text
			Microsoft.Office.Interop.Excel.Range firstColumn = worksheet.Cells[1, 1] as Microsoft.Office.Interop.Excel.Range;
			firstColumn.EntireColumn.AutoFit();

			return worksheet;
		}

		/// <summary>
		/// Returns a name that no sheet in workbook uses yet, and uses "Main" when the root is null
		/// or empty. Suffixes build on each other: with "Main" and "Main 1" taken, the loop goes
		/// from "Main" to "Main 1" and then to "Main 1 2".
		/// </summary>
		public static string GetUniqueTaskSheetName(Workbook workbook, string sheetNameRoot)
		{  
			if (string.IsNullOrEmpty(sheetNameRoot))
			{
				sheetNameRoot = "Main";
			}

			sheetNameRoot = LegalSheetName(sheetNameRoot);

			// Loop through the workbook and ensure that the sheet names are 
			// unique
			int sheetNumber = 1;
			while (SheetNameExists(workbook, sheetNameRoot))
			{
				string suffix = " " + sheetNumber.ToString();
				sheetNameRoot = sheetNameRoot.Substring(0, Math.Min(sheetNameRoot.Length, 31 - suffix.Length)) + suffix;
				sheetNumber++;
			}

			return sheetNameRoot;
		}

		/// <summary>
		/// Drops the characters Excel does not allow in a sheet name and keeps at most 31.
		/// </summary>
		private static string LegalSheetName(string sheetName)
		{
			// 31 maximum characters. Also illegal are: \, /, ?, *, :, [, ]
			string legalName = sheetName.Replace("\\", "").Replace("/", "").Replace("?", "").Replace("*", "").Replace(":", "").Replace("[", "").Replace("]", "");
			if (legalName.Length > 31)
			{
				legalName = legalName.Substring(0, 31);
			}
			return legalName;
		}

		/// <summary>
		/// Helper function to open a new workbook or return an existing open
		/// one.
		/// </summary>
		/// <param name="fileName">File name of the workbook.</param>
		/// <returns>The workbook.</returns>
		public static Workbook OpenWorkbook(Microsoft.Office.Interop.Excel._Application app, string fileName)
		{
			Workbook workbook = null;

			foreach (Workbook book in app.Workbooks)
			{
				// Both names are lower-cased, so fileName must be the book's full path in any
				// letter case to match an open book. Any other form falls through to
				// ExcelUtils.TryOpenWorkbook.
				if (book.FullName.ToLower() == fileName.ToLower())
				{
					workbook = book;
					break;
				}
			}

			if (workbook == null)
			{
				workbook = ExcelUtils.TryOpenWorkbook(app, fileName);
			}

			return workbook;
		}

		/// <summary>
		/// Determine if the worksheet exists in the workbook.
		/// </summary>
		/// <param name="workbook">Workbook to find the sheet in.</param>
		/// <param name="sheetName">Sheet name to look for.</param>
		/// <returns>True if the sheet is in the workbook.</returns>
		private static bool SheetNameExists(Workbook workbook, string sheetName)
		{
			// Loop through the sheets and see if there is already one with 
			// the same name
			bool found = false;
			// Both names are lower-cased before comparing, so "Tasks" and "TASKS" count as the
			// same sheet. A workbook with no sheets gives false.
			foreach (dynamic sheet in workbook.Sheets)
			{
				if (sheet.Name.ToLower() == sheetName.ToLower())
				{
					found = true;
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// Writes the text into one cell through Value2. When textAttributes is given, it also
		/// applies its colours and font; with null, the cell keeps its current formatting.
		/// </summary>
		public static void SetCellText(Worksheet worksheet, int rowIndex, 
			int columnIndex, string text, OfficeFontAttributes textAttributes)
		{
			Microsoft.Office.Interop.Excel.Range range =
				worksheet.Cells[rowIndex, columnIndex] as Microsoft.Office.Interop.Excel.Range;
			range.Value2 = text;

			// Set the color
			if (textAttributes != null)
			{
				// ColorTranslator.ToWin32 packs the colour as a Win32 COLORREF with red in the low
				// byte, which is the integer form Excel's Color property takes. Alpha is dropped.
				range.Interior.Color =
					System.Drawing.ColorTranslator.ToWin32(textAttributes.BackgroundColor);
				range.Font.Color =
					System.Drawing.ColorTranslator.ToWin32(textAttributes.ForegroundColor);
				range.Font.Bold = textAttributes.Bold;
				range.Font.Italic = textAttributes.Italic;
				range.Font.Underline = textAttributes.Underline;
				range.Font.Strikethrough = textAttributes.Strikethrough;
				range.Font.Name = textAttributes.FontName;
				range.Font.Size = textAttributes.FontSize;
			}
		}

		/// <summary>
		/// Turns each of the four outer edges of range on or off. For a multi-cell range these are
		/// the outline edges, not the lines between cells.
		/// </summary>
		public static void SetCellBorders(Microsoft.Office.Interop.Excel.Range range, bool topBorder, 
			bool leftBorder, bool rightBorder, bool bottomBorder)
		{
			SetCellBorder(range.Borders[XlBordersIndex.xlEdgeBottom], bottomBorder);
			SetCellBorder(range.Borders[XlBordersIndex.xlEdgeLeft], leftBorder);
			SetCellBorder(range.Borders[XlBordersIndex.xlEdgeRight], rightBorder);
			SetCellBorder(range.Borders[XlBordersIndex.xlEdgeTop], topBorder);
		}

		/// <summary>
		/// Visible edges become thin continuous lines. Hidden edges only get LineStyle none, so
		/// their Weight is left as it was.
		/// </summary>
		private static void SetCellBorder(Microsoft.Office.Interop.Excel.Border border, bool visible)
		{
			if (visible)
			{
				border.LineStyle = XlLineStyle.xlContinuous;
				border.Weight = XlBorderWeight.xlThin;
			}
			else
			{
				border.LineStyle = XlLineStyle.xlLineStyleNone;
			}
		}

		/// <summary>
		/// Adds the task information to the next row available.
		/// </summary>
		private void AddTaskInfoToSheet(Worksheet worksheet, int rowIndex, TaskInformation taskInfo)
		{
			// columnIndex is advanced after each data cell, so the seven values follow the header
			// order: ID, Name, Duration, Start, Finish, Predecessors, Resource Names.
			int columnIndex = 1;

			// Write the column headers
			if (rowIndex == 1)
			{
				// The header is written only alongside the first task, and every task is written
				// one row below its rowIndex.
				this.AddTaskItemToSheet(worksheet, rowIndex, 1, "Task ID");
				this.AddTaskItemToSheet(worksheet, rowIndex, 2, "Name");
				this.AddTaskItemToSheet(worksheet, rowIndex, 3, "Duration");
				this.AddTaskItemToSheet(worksheet, rowIndex, 4, "Start");
				this.AddTaskItemToSheet(worksheet, rowIndex, 5, "Finish");
				this.AddTaskItemToSheet(worksheet, rowIndex, 6, "Predecessors");
				this.AddTaskItemToSheet(worksheet, rowIndex, 7, "Resource Names");
			}

			// Cut the id off at the delimiter. The data should be concatenated
			// at the point where the report processor is done using it. Project
			// IDs don't need the project name to be different.
			// Task ID|C:\Path\MyPlan.mpp
			// Becomes "Task ID"
			string trimmedId = taskInfo.TaskId;
			// Keeps the text before the first "|"; a null TaskId would throw here. The Word table
			// does the opposite and keeps what follows the last "|" of UniqueIdentifier.
			int index = taskInfo.TaskId.IndexOf("|");
			if (index != -1)
			{
				trimmedId = trimmedId.Substring(0, index);
			}

			this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, trimmedId);
			this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, taskInfo.TaskName);
			this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, taskInfo.Duration.ToString());

			// DateTime.MinValue marks a task with no date and is shown as "N/A". Other dates use
			// the current culture's short date format.
			if (taskInfo.StartDate != DateTime.MinValue)
			{
				this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, taskInfo.StartDate.ToShortDateString());
			}
			else
			{
				this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, "N/A");
			}
			
			if (taskInfo.FinishDate != DateTime.MinValue)
			{
				this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, taskInfo.FinishDate.ToShortDateString());
			}
			else
			{
				this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, "N/A");
			}

			this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, taskInfo.Predecessors);
			this.AddTaskItemToSheet(worksheet, rowIndex + 1, columnIndex++, taskInfo.ResourceNames);
		}

		private void AddTaskItemToSheet(Worksheet worksheet, int rowIndex, int columnIndex, string val)
		{
			Microsoft.Office.Interop.Excel.Range range =
				worksheet.Cells[rowIndex, columnIndex] as Microsoft.Office.Interop.Excel.Range;

			// A null or empty value leaves the cell untouched, so on a new sheet that cell stays
			// blank.
			if (!string.IsNullOrEmpty(val))
			{
				range.Value2 = val;
			}
		}

		/// <summary>
		/// Returns the running Word application, starting Word when none runs.
		/// </summary>
		/// <returns>The Word application.</returns>
		public Microsoft.Office.Interop.Word.Application StartWord()
		{
			return OfficeUtils.RunningOrNew("Word.Application", () => new Microsoft.Office.Interop.Word.Application());
		}

		/// <summary>
		/// Creates a generic table and inserts it into the current position in the
		/// document. Does no text formatting, the caller is responsible for
		/// filling out the table.
		/// </summary>
		/// <param name="doc">Document to insert the table into.</param>
		/// <param name="columns">Number of columns in the table.</param>
		/// <param name="rows">Number of rows in the table.</param>
		/// <param name="style">WdTableFormat style to use for the table.</param>
		/// <returns>The table that was created and inserted.</returns>
		public Microsoft.Office.Interop.Word.Table CreateWordTable(
			Document doc, int columns, int rows, WdTableFormat style)
		{
			object behavior = WdAutoFitBehavior.wdAutoFitWindow;
			Microsoft.Office.Interop.Word.Range range =
				doc.ActiveWindow.Selection.Range;
			// Tables.Add takes rows before columns, the reverse of this method's parameter order.
			// The table goes at the selection and is sized to the window.
			Microsoft.Office.Interop.Word.Table table =
				doc.Tables.Add(range, rows, columns, ref missing, ref behavior);
			object styleObject = style;

			// The arguments after the style are ApplyBorders, ApplyShading, ApplyFont, ApplyColor,
			// ApplyHeadingRows, ApplyLastRow, ApplyFirstColumn, ApplyLastColumn and AutoFit. So
			// the heading row gets its special formatting, but the last row and the first and last
			// columns do not.
			table.AutoFormat(ref styleObject,
				ref otrue, ref otrue, ref otrue, ref otrue, ref otrue, ref ofalse,
				ref ofalse, ref ofalse, ref otrue);

			return table;
		}

		/// <summary>
		/// Creates a table containing the attributes that are Word reproduction
		/// friendly. Returns the table that gets created. Font information gets
		/// stored in the table itself, and the caller of the function does not
		/// need to take care of anything.
		/// </summary>
		/// <param name="doc">Word document to work with.</param>
		public Microsoft.Office.Interop.Word.Table CreateWordTaskTable(
			Document doc, List<TaskInformation> taskInformation,
			string bookmarkId, string title)
		{
			ResetError();
			bool titleRowExists = false;
			// The table has one row per task, plus the header row added in Tables.Add, plus a
			// title row when title is non-empty. For 3 tasks and a title that is 3 + 1 + 1 = 5
			// rows.
			int count = taskInformation.Count;

			// Adjust for having a title
			if (!string.IsNullOrEmpty(title))
			{
				titleRowExists = true;
				count ++;
			}

			object behavior = WdAutoFitBehavior.wdAutoFitWindow;
			Microsoft.Office.Interop.Word.Range range =
				doc.ActiveWindow.Selection.Range;
			// Eight columns, one for each header cell written below.
			Microsoft.Office.Interop.Word.Table table =
				doc.Tables.Add(range, count + 1, 8, ref missing, ref behavior);
			object tableFormat = WdTableFormat.wdTableFormatGrid1;

			// Uses the same AutoFormat flags as CreateWordTable, with the Grid1 format fixed.
			table.AutoFormat(ref tableFormat, ref otrue, ref otrue, ref otrue, ref otrue,
				ref otrue, ref ofalse, ref ofalse, ref ofalse, ref otrue);

			int currentRow = 1;

			// The bookmark names the whole table range and is added only when bookmarkId is
			// non-empty.
			if (!string.IsNullOrEmpty(bookmarkId))
			{
				object tableRange = table.Range;
				doc.Bookmarks.Add(bookmarkId, ref tableRange);
			}

			// Write out the table title row
			if (titleRowExists)
			{
				// Only the first two cells of the title row are merged, so the title spans columns
				// 1 and 2 and cells 3 to 8 of that row stay empty.
				table.Rows[currentRow].Cells[1].Range.Text = title;
				table.Rows[currentRow].Cells[1].Merge(table.Rows[currentRow].Cells[2]);
				currentRow ++;
			}

			// Write out the header information
			table.Rows[currentRow].Cells[1].Range.Text = "Unique ID";
			table.Rows[currentRow].Cells[2].Range.Text = "Name";
			table.Rows[currentRow].Cells[3].Range.Text = "Task ID";
			table.Rows[currentRow].Cells[4].Range.Text = "Start";
			table.Rows[currentRow].Cells[5].Range.Text = "Finish";
			table.Rows[currentRow].Cells[6].Range.Text = "Duration";
			table.Rows[currentRow].Cells[7].Range.Text = "Predecessors";
			table.Rows[currentRow].Cells[8].Range.Text = "Resource Names";
			currentRow ++;

			foreach (TaskInformation task in taskInformation)
			{
				// Keeps the text after the last "|": for example, "A|B|7" gives "7", and an id
				// without "|" is used whole. Cell 3 then gets the full, untrimmed TaskId, unlike
				// the Excel sheet.
				int index = task.UniqueIdentifier.LastIndexOf("|");
				string id = task.UniqueIdentifier;
				if (index > -1)
				{
					id = task.UniqueIdentifier.Substring(index + 1);
				}

				table.Rows[currentRow].Cells[1].Range.Text = id;
				table.Rows[currentRow].Cells[2].Range.Text = task.TaskName;
				table.Rows[currentRow].Cells[3].Range.Text = task.TaskId;

				if (task.StartDate == DateTime.MinValue)
				{
					table.Rows[currentRow].Cells[4].Range.Text = "N/A";
				}
				else
				{
					table.Rows[currentRow].Cells[4].Range.Text =
						task.StartDate.ToShortDateString();
				}

				if (task.FinishDate == DateTime.MinValue)
				{
					table.Rows[currentRow].Cells[5].Range.Text = "N/A";
				}
				else
				{
					table.Rows[currentRow].Cells[5].Range.Text =
						task.FinishDate.ToShortDateString();
				}

				table.Rows[currentRow].Cells[6].Range.Text =
					task.Duration.ToString();
				table.Rows[currentRow].Cells[7].Range.Text = task.Predecessors;
				table.Rows[currentRow].Cells[8].Range.Text = task.ResourceNames;

				currentRow ++;
			}

			// Write out the link to the title
			object point = "_top";
			object displayText = "Back to scorecard";

			// Create the Hyperlink at the end of each Table
			object unit = WdUnits.wdStory;
			// EndKey with wdStory moves the selection to the end of the document. So the link
			// follows this table only when the table was inserted at the end.
			doc.ActiveWindow.Selection.EndKey(ref unit, ref missing);

			// Hyperlinking for Table Name, Start Cell and End Cell
			Microsoft.Office.Interop.Word.Range hyperlink =
				doc.ActiveWindow.Selection.Range;
			// Hyperlinks.Add takes Anchor, Address, SubAddress, ScreenTip, TextToDisplay and
			// Target. With no Address, the link points to the "_top" sub-address within this
			// document.
			doc.ActiveWindow.Selection.Hyperlinks.Add(
				hyperlink, ref missing, ref point, ref missing, ref displayText, ref missing);
	
			return table;
		}

		private void ResetError()
		{
			this.LastError = "";
			this.HadError = false;
		}
		#endregion
	}	
}
