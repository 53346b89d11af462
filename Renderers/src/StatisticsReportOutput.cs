/*
 * Builds an Excel statistics report from analyzer results, one workbook per project key, showing
 * for each criterion how many matched tasks are detail, discrete, LOE or PPkg tasks. Settings flow
 * from a string dictionary through LoadSettings into fields, and ShowCustomSettingsForm edits them
 * and writes them back. RenderOutput calls ProcessReport for each key; that classifies tasks into
 * ID lists with BuildTaskMappingValues, builds one DetailLineItem per criterion, and hands them to
 * GenerateOutput, which writes the sheet into a running or new Excel instance. The workbook name
 * is kept in currentWorkbook so that DoOutputFile can later bring the same workbook to the front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using Microsoft.Office.Interop.Excel;
using GALDEVIOInternal;
using pculib;




namespace Renderers
{
	/// <summary>
	/// Implements the renderer contract; only a file-style output is produced, and results are
	/// reported through RenderOutput's return value plus LastError.
	/// </summary>
	public class StatisticsReportOutput : IOutputRenderer
	{

		#region IOutputRenderer Members

		/// <summary>
		/// Mapping modes per category: NotMapped stops the report, TaskInFilter takes tasks from a
		/// saved MS Project filter, FlagFieldTrue tests a flag field, and any other mode compares a
		/// text field with the configured value.
		/// </summary>
		private MappingRelationship PPkgMappingRelationship;
		private MappingRelationship LOEMappingRelationship;
		private MappingRelationship DiscreteMappingRelationship;

		/// <summary>
		/// Task IDs per category, rebuilt by BuildTaskMappingValues on every ProcessReport call;
		/// detailTasks holds every non-summary task whatever the mappings.
		/// </summary>
		List<string> loeTasks = new List<string>();
		List<string> discreteTasks = new List<string>();
		List<string> ppkgTasks = new List<string>();
		List<string> detailTasks = new List<string>();

		/// <summary>
		/// Set only when some mapping is TaskInFilter, which is also the only case in which
		/// AddTasksInFilter, its sole user, runs.
		/// </summary>
		private Microsoft.Office.Interop.MSProject.Application app;
		Object missing = Type.Missing;

		/// <summary>
		/// With TaskInFilter the FieldName is the filter's name; otherwise it must be a
		/// CriteriaFieldType member name, and the Value strings are used only for text comparison.
		/// </summary>
		private string LOEFieldName = "";
		private string LOETextFieldValue = "";
		private string PPkgFieldName = "";
		private string PPkgFieldValue = "";
		private string DiscreteFieldName = "";
		private string DiscreteFieldValue = "";

		public event GALDEVIOCommon.OutputRequestDelegate OutputRequest;

		public string Id
		{
			get { return "{36D00BEC-217A-4df4-BA58-4A16285F7333}"; }
		}

		public string ImageFileName
		{
			get { return "Excel-64.png"; }
		}

		public string SmallImageFileName
		{
			get { return "excel-icon.png"; }
		}

		public string RendererName
		{
			get { return "Statistics Report"; }
		}

		public string Author
		{
			get { return Globals.Author; }
		}

		public string Company
		{
			get { return Globals.Author; }
		}

		public string Version
		{
			get { return Globals.Version; }
		}

		/// <summary>
		/// Only an output file is offered: no display, copy or print, which matches the empty
		/// DoCopy and DoPrint and the null from DoOutputDisplay.
		/// </summary>
		public bool RequiresOutput
		{
			get { return false; }
		}

		public bool CanCopy
		{
			get { return false; }
		}

		public bool CanPrint
		{
			get { return false; }
		}

		public bool HasOutputDisplay
		{
			get { return false; }
		}

		public bool HasOutputFile
		{
			get { return true; }
		}


		/// <summary>
		/// Excel's name for the workbook made by the latest GenerateOutput call; DoOutputFile
		/// matches workbooks by this name.
		/// </summary>
		private string currentWorkbook = "";

		public void DoCopy()
		{
			
		}

		public void DoPrint()
		{
		}

		public bool HasCustomSettings
		{
			get { return true; }
		}

		/// <summary>
		/// Settings are copied into the dialog and back only when it returns true; a null or false
		/// result counts as cancel and leaves both fields and dictionary as they were. The method
		/// returns true in either case.
		/// </summary>
		public bool ShowCustomSettingsForm(ref Dictionary<string, string> settings)
		{
			LoadSettings(settings);

			StatisticsReport ssForm = new StatisticsReport();
			ssForm.LOEMappingRelationship = LOEMappingRelationship;
			ssForm.PPkgMappingRelationship = PPkgMappingRelationship;
			ssForm.DiscreteMappingRelationship = DiscreteMappingRelationship;
			ssForm.LOEFieldName = LOEFieldName;
			ssForm.LOETextFieldValue = LOETextFieldValue;
			ssForm.PPkgFieldName = PPkgFieldName;
			ssForm.PPkgFieldValue = PPkgFieldValue;
			ssForm.DiscreteFieldName = DiscreteFieldName;
			ssForm.DiscreteFieldValue = DiscreteFieldValue;
			if (ssForm.ShowDialog() ?? false)
			{
				LOEMappingRelationship = ssForm.LOEMappingRelationship;
				PPkgMappingRelationship = ssForm.PPkgMappingRelationship;
				DiscreteMappingRelationship = ssForm.DiscreteMappingRelationship;
				LOEFieldName = ssForm.LOEFieldName;
				LOETextFieldValue = ssForm.LOETextFieldValue;
				PPkgFieldName = ssForm.PPkgFieldName;
				PPkgFieldValue = ssForm.PPkgFieldValue;
				DiscreteFieldName = ssForm.DiscreteFieldName;
				DiscreteFieldValue = ssForm.DiscreteFieldValue;

				// Relationships are stored by enum name, the form that LoadSettings parses back
				// with Enum.Parse.
				settings["LOEMappingRelationship"] = ssForm.LOEMappingRelationship.ToString();
				settings["PPkgMappingRelationship"] = ssForm.PPkgMappingRelationship.ToString();
				settings["DiscreteMappingRelationship"] = ssForm.DiscreteMappingRelationship.ToString();
				settings["LOEFieldName"] = ssForm.LOEFieldName;
				settings["LOETextFieldValue"] = ssForm.LOETextFieldValue;
				settings["PPkgFieldName"] = ssForm.PPkgFieldName;
				settings["PPkgFieldValue"] = ssForm.PPkgFieldValue;
				settings["DiscreteFieldName"] = ssForm.DiscreteFieldName;
				settings["DiscreteFieldValue"] = ssForm.DiscreteFieldValue;
			}
			return true;
		}

		/// <summary>
		/// Only loads settings; no Office application is touched until rendering.
		/// </summary>
		public bool Initialize(Dictionary<string, string> settings)
		{
			LoadSettings(settings);
			return true;
		}

		public bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalReportInfo)
		{
			// One workbook is produced per project key; currentWorkbook holds the name from the
			// last ProcessReport call and is recorded in that key's output definition. A failed
			// key ends the render with LastError set.
			foreach (string key in reportOutput.ProjectKeys)
			{
				if (!ProcessReport(reportOutput, key))
					return false;

				OutputDefinition outputDefinition = new OutputDefinition
				                                    	{
				                                    		HasOutputFile = true,
															DisplayName = Path.GetFileNameWithoutExtension(key),
															InputName = key,
															HasOutputDisplay = false,
															OutputFileName = currentWorkbook
				                                    	};

				FinalOutputs.Add(outputDefinition);
			}
			
			return true;
		}

		public bool HasDefaultSettings
		{
			get { return false; }
		}

		public Dictionary<string, string> GetDefaultSettings(string reportId)
		{
			return null;
		}

		/// <summary>
		/// Checks run before any work, so a missing Excel or an unmapped category fails before
		/// Project is launched.
		/// </summary>
		private bool ProcessReport(ReportOutput reportOutput, string key)
		{
			// Returns false with lastError set, and RenderOutput then adds no output entry.
			if (!OfficeUtils.IsExcelInstalled())
			{
				lastError = "Could not find an Excel installation";
				return false;
			}

			if (PPkgMappingRelationship == MappingRelationship.NotMapped || LOEMappingRelationship == MappingRelationship.NotMapped || 
				DiscreteMappingRelationship == MappingRelationship.NotMapped)
			{
				lastError = "One or more of task mappings are not defined.  Please click the links above to resolve";
				return false;
			}

			// Project is started only when a filter mapping needs it.
			if (DiscreteMappingRelationship == MappingRelationship.TaskInFilter || LOEMappingRelationship == MappingRelationship.TaskInFilter || PPkgMappingRelationship == MappingRelationship.TaskInFilter)
			{
				PCUtil util = new PCUtil();
				app = util.LaunchProject();
			}

			BuildTaskMappingValues(reportOutput);

			List<DetailLineItem> items = new List<DetailLineItem>();

			foreach (ReportOutputItem item in reportOutput.OutputItems)
			{
				// Each category list is narrowed to the IDs this criterion matched for this key; a
				// task may be in several lists, so the four shares need not add up to 100%.
				var loe = loeTasks.Where(v => item.Score[key].MatchedIds.Contains(v)).ToList();
				var discrete = discreteTasks.Where(d => item.Score[key].MatchedIds.Contains(d)).ToList();
				var ppkg = ppkgTasks.Where(p => item.Score[key].MatchedIds.Contains(p)).ToList();
				var detail = detailTasks.Where(d => item.Score[key].MatchedIds.Contains(d)).ToList();

				double discretePercentage = 0;
				double loePercentage = 0;
				double ppkgPercentage = 0;
				double detailPercentage = 0;

				
				// With no matched IDs all shares stay 0 instead of dividing by zero. With 4
				// matched IDs of which 1 is discrete, DiscretePercent is 1 / 4 = 0.25.
				if (item.Score[key].MatchedIds.Count() != 0)
				{
					discretePercentage = (double)discrete.Count() / item.Score[key].MatchedIds.Count();
					loePercentage = (double)loe.Count() / item.Score[key].MatchedIds.Count();
					ppkgPercentage = (double)ppkg.Count() / item.Score[key].MatchedIds.Count();
					detailPercentage = (double)detail.Count() / item.Score[key].MatchedIds.Count();
				}
				items.Add(new DetailLineItem {
					CriteriaName = item.Criteria.Name,
					DiscreteTotal = discrete.Count(),
					DiscretePercent = discretePercentage,
					LOETotal = loe.Count(),
					LOEPercent = loePercentage,
					PPkgTotal = ppkg.Count(),
					PPkgPercent = ppkgPercentage,
					DetailTotal = detail.Count(),
					DetailPercent = detailPercentage
				});
			}

			// The render result for this key is the result of writing the workbook.
			return GenerateOutput(reportOutput, items, key);
		}

		public string LastError
		{
			get { return lastError; }
		}

		public UserControl DoOutputDisplay(OutputDefinition outputDefinition)
		{
			return null;
		}

		/// <summary>
		/// Always returns true; if Excel is not running or no open workbook has the saved name,
		/// nothing happens. Names are compared case-insensitively.
		/// </summary>
		public bool DoOutputFile(OutputDefinition outputDefinition)
		{
			Microsoft.Office.Interop.Excel.Application excel = null;

			try
			{
				// GetActiveObject throws when no Excel instance is running; the exception is
				// swallowed and excel stays null.
				excel = System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application") as Microsoft.Office.Interop.Excel.Application;
			}
			catch (Exception)
			{
			}

			if (excel != null && excel.Workbooks != null)
			{
				foreach (Workbook book in excel.Workbooks)
				{
					if (book.Name.ToLower() == outputDefinition.OutputFileName.ToLower())
					{
						book.Activate();
						OfficeUtils.ForceExcelToForeground(excel);
					}
				}
			}
			return true;
		}

		#endregion

		/// <summary>
		/// Relationship keys that are absent leave the current value unchanged, and an unknown name
		/// makes Enum.Parse throw. The field-name and value keys go through TryGetValue's out
		/// parameter, so an absent key sets that field to null.
		/// </summary>
		private void LoadSettings(Dictionary<string, string> settings)
		{
			string value = "";
			if (settings.TryGetValue("PPkgMappingRelationship", out value))
			{
				PPkgMappingRelationship = (MappingRelationship)Enum.Parse(typeof(MappingRelationship), value);
			}

			if (settings.TryGetValue("LOEMappingRelationship", out value))
			{
				LOEMappingRelationship = (MappingRelationship)Enum.Parse(typeof(MappingRelationship), value);
			}

			if (settings.TryGetValue("DiscreteMappingRelationship", out value))
			{
				DiscreteMappingRelationship = (MappingRelationship)Enum.Parse(typeof(MappingRelationship), value);
			}

			settings.TryGetValue("LOEFieldName", out LOEFieldName);
			settings.TryGetValue("LOETextFieldValue", out LOETextFieldValue);
			settings.TryGetValue("PPkgFieldName", out PPkgFieldName);
			settings.TryGetValue("PPkgFieldValue", out PPkgFieldValue);
			settings.TryGetValue("DiscreteFieldName", out DiscreteFieldName);
			settings.TryGetValue("DiscreteFieldValue", out DiscreteFieldValue);
		}


		/// <summary>
		/// Reuses a running Excel or starts a visible new one; a failure to start is reported in
		/// lastError, with its stack trace, and a false return.
		/// </summary>
		private bool GenerateOutput(ReportOutput reportOutput, List<DetailLineItem> lineItems, string key)
		{
			bool errors = false;

			Microsoft.Office.Interop.Excel.Application excel = null;

			try
			{
				excel = System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application") as Microsoft.Office.Interop.Excel.Application;
			}
			catch (Exception)
			{
			}

			if (excel == null)
			{
				try
				{
					excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
					excel.Visible = true;
				}
				catch (Exception ex)
				{
					lastError = ex.Message + System.Environment.NewLine + ex.StackTrace;
					errors = true;
				}
			}
			
			if (!errors && excel != null)
			{
				// When Excel has no open workbook, one is added first, before the report's own
				// workbook.
				if (excel.ActiveWorkbook == null)
				{
					excel.Workbooks.Add(missing);
				}
				// Activating the new workbook makes it excel.ActiveWorkbook, so the sheet added on
				// the next line lands in it.
				Workbook activeBook = excel.Workbooks.Add(missing);
				activeBook.Activate();

				Worksheet worksheet = excel.ActiveWorkbook.Sheets.Add(missing, missing, missing, missing) as
									  Worksheet;

				currentWorkbook = activeBook.Name;

				SetCellText(worksheet, 1, 1, "Belrovel Project Analyzer Statistics Report - http://www.belrovel.com");
				SetCellText(worksheet, 2, 1, "Run Date: " + reportOutput.RunDate.ToString());
				SetCellText(worksheet, 3, 1, "Status Date: " + reportOutput.StatusDate.ToShortDateString());
				SetCellText(worksheet, 4, 1, "Starting Task: " + reportOutput.FirstTaskName);
				SetCellText(worksheet, 5, 1, "Ending Task: " + reportOutput.LastTaskName);
				// Summary count is derived, not counted: 120 total tasks with 100 detail tasks
				// gives 20 summary tasks.
				int summaryCount = reportOutput.TotalTasks - detailTasks.Count();
				SetCellText(worksheet, 7, 1, reportOutput.TotalTasks.ToString() + " total tasks = " + summaryCount.ToString() + " summary task(s) + " + detailTasks.Count().ToString() + " detail task(s)");
				SetCellText(worksheet, 9, 1, "Criteria", true);
				SetCellText(worksheet, 9, 2, "Detailed", true);
				SetCellText(worksheet, 9, 3, "Discrete", true);
				SetCellText(worksheet, 9, 4, "LOE", true);
				SetCellText(worksheet, 9, 5, "PPkg", true);
				// Data rows start at 10, below the title lines and the bold header in row 9.
				int row = 10;
				Microsoft.Office.Interop.Excel.Range firstRow = worksheet.Cells[row, 1] as  Microsoft.Office.Interop.Excel.Range;

				// Selecting row 10 before setting FreezePanes freezes rows 1 to 9, so the header
				// stays visible while scrolling.
				firstRow.EntireRow.Select();
				excel.ActiveWindow.FreezePanes = true;


				foreach (DetailLineItem item in lineItems)
				{
					// Each cell shows a count with its share, formatted by "p", so 0.25 is shown
					// as 25% in the current culture's percent style.
					SetCellText(worksheet, row, 1, item.CriteriaName);
					SetCellText(worksheet, row, 2,
								item.DetailTotal.ToString() + " (" + item.DetailPercent.ToString("p") + ")");
					SetCellText(worksheet, row, 3,
					            item.DiscreteTotal.ToString() + " (" + item.DiscretePercent.ToString("p") + ")");
					SetCellText(worksheet, row, 4,
					            item.LOETotal.ToString() + " (" + item.LOEPercent.ToString("p") + ")");
					SetCellText(worksheet, row, 5,
					            item.PPkgTotal.ToString() + " (" + item.PPkgPercent.ToString("p") + ")");
					row++;
				}

				((Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 1]).EntireColumn.AutoFit();
				((Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 2]).EntireColumn.AutoFit();
				((Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 3]).EntireColumn.AutoFit();
				((Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 4]).EntireColumn.AutoFit();
				((Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, 5]).EntireColumn.AutoFit();
			}
			// Excel is made visible even after a failure, as long as an instance was obtained.
			if (excel != null)
			{
				excel.Visible = true;
			}
			return !errors;
		}


		#region IOutputRenderer Members


		/// <summary>
		/// Created on first access; RenderOutput appends one entry per successful key.
		/// </summary>
		public List<OutputDefinition> FinalOutputs
		{
			get { if (finalOutputs == null) { finalOutputs = new List<OutputDefinition>(); } return finalOutputs; }
		}

		#endregion

		List<OutputDefinition> finalOutputs;


		private string lastError = "";

		/// <summary>
		/// Writes through Value2 as a string; bold is only ever switched on, never cleared.
		/// </summary>
		private void SetCellText(Worksheet worksheet, int rowIndex, int columnIndex, string text, bool bold)
		{
			Microsoft.Office.Interop.Excel.Range range = worksheet.Cells[rowIndex, columnIndex] as Microsoft.Office.Interop.Excel.Range;
			range.Value2 = text;
			if (bold) range.Font.Bold = true;
		}

		private void SetCellText(Worksheet worksheet, int rowIndex, int columnIndex, string text)
		{
			SetCellText(worksheet, rowIndex, columnIndex, text, false);
		}

		/// <summary>
		/// Lists are cleared first, so IDs from a previous call or key do not carry over.
		/// </summary>
		private void BuildTaskMappingValues(ReportOutput reportOutput)
		{
			loeTasks.Clear();
			discreteTasks.Clear();
			ppkgTasks.Clear();
			detailTasks.Clear();

			// Saved-filter mappings are read once, from the tasks each filter shows in its plans.
			if (reportOutput.Tasks.Count > 0)
			{
				if (LOEMappingRelationship == MappingRelationship.TaskInFilter)
					AddTasksInFilter(reportOutput, LOEFieldName, loeTasks);
				if (PPkgMappingRelationship == MappingRelationship.TaskInFilter)
					AddTasksInFilter(reportOutput, PPkgFieldName, ppkgTasks);
				if (DiscreteMappingRelationship == MappingRelationship.TaskInFilter)
					AddTasksInFilter(reportOutput, DiscreteFieldName, discreteTasks);
			}

			// Non-filter mappings are tested task by task; filter mappings were already filled
			// above and are skipped here.
			foreach (IBelrovelTask task in reportOutput.Tasks)
			{
				if (LOEMappingRelationship != MappingRelationship.TaskInFilter)
				{
					bool flagField = LOEMappingRelationship == MappingRelationship.FlagFieldTrue;
					if (ValueMatches(task, LOEFieldName, flagField, LOETextFieldValue))
					{
						loeTasks.Add(task.UniqueID);
					}	
				}

				if (PPkgMappingRelationship != MappingRelationship.TaskInFilter)
				{
					bool flagField = PPkgMappingRelationship == MappingRelationship.FlagFieldTrue;
					if (ValueMatches(task, PPkgFieldName, flagField, PPkgFieldValue))
					{
						ppkgTasks.Add(task.UniqueID);
					}
				}

				if (DiscreteMappingRelationship != MappingRelationship.TaskInFilter)
				{
					bool flagField = DiscreteMappingRelationship == MappingRelationship.FlagFieldTrue;
					if (ValueMatches(task, DiscreteFieldName, flagField, DiscreteFieldValue))
					{
						discreteTasks.Add(task.UniqueID);
					}
				}

				if (!task.Summary)
				{
					detailTasks.Add(task.UniqueID);
				}
			}
		}

		/// <summary>
		/// Opens each of the report's plans, shows the named filter there and adds the tasks it shows
		/// to the list, as "plan|UniqueID" like the IDs in MatchedIds.
		/// </summary>
		private void AddTasksInFilter(ReportOutput reportOutput, string filterName, List<string> filteredTasks)
		{
			foreach (string projSet in reportOutput.ProjectSets)
			{
				// The resource pool is not opened with each plan.
				app.FileOpen(projSet, missing, missing, missing, missing, missing, missing,
				 missing, missing, missing, missing, Microsoft.Office.Interop.MSProject.PjPoolOpen.pjDoNotOpenPool,
				 missing, missing, missing, missing);

				// Applying "All Tasks" first resets any filter left on the view, so SelectAll then
				// selects exactly the rows the named filter shows.
				app.FilterApply("All Tasks", missing, missing, missing);
				app.FilterApply(filterName, missing, missing, missing);
				app.SelectAll();

				foreach (Microsoft.Office.Interop.MSProject.Task t in app.ActiveSelection.Tasks)
				{
					// Null entries in the selection's task collection are skipped.
					if (t != null) filteredTasks.Add(projSet + "|" + t.UniqueID);
				}
			}
		}

		/// <summary>
		/// Returns the task's flag value when flagField is true, otherwise whether the task's text
		/// value equals textComparison exactly (case-sensitive). fieldName must parse as a
		/// CriteriaFieldType, or Enum.Parse throws.
		/// </summary>
		private bool ValueMatches(IBelrovelTask task, string fieldName, bool flagField, string textComparison)
		{
			CriteriaUtils cUtil = new CriteriaUtils();

			CriteriaFieldType myField = (CriteriaFieldType)Enum.Parse(typeof(CriteriaFieldType), fieldName);

			double field1NumValue = 0;
			bool field1FlagValue = false;
			string field1TextValue = "";
			int field1DepInt = 0;
			DateTime field1Date = DateTime.MinValue;
			bool doAdd = false;

			// GetFieldValue fills all outputs; only the flag or the text value is used here.
			cUtil.GetFieldValue(myField, task, ref field1NumValue, ref field1TextValue, ref field1FlagValue, ref field1DepInt, ref field1Date);
			if (flagField)
			{
				doAdd = field1FlagValue;
			}
			else
			{
				if (field1TextValue == textComparison)
				{
					doAdd = true;
				}
			}
			return doAdd;
		}
	}

	/// <summary>
	/// One report row per criterion: totals are counts of matched task IDs, and percents are
	/// fractions from 0 to 1 of that criterion's matched IDs.
	/// </summary>
	public class DetailLineItem
	{
		public string CriteriaName { get; set; }
		public int DiscreteTotal { get; set; }
		public double DiscretePercent { get; set; }
		public int LOETotal { get; set; }
		public double LOEPercent { get; set; }
		public int PPkgTotal { get; set; }
		public double PPkgPercent { get; set; }
		public int DetailTotal { get; set; }
		public double DetailPercent { get; set; }
	}
}
