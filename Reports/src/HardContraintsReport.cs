/*
 * Builds a Word document of tasks with hard date constraints, one document per input file.
 * RunReport checks that there are tasks, then calls Generate for each name in inputNames and
 * appends an OutputDefinition to FinalOutputs. Generate opens the Hard Constraints template in a
 * Word instance shared through app and sorts the tasks into four dictionaries by ConstraintType.
 * It then types a header and a five-row summary table, and calls AddTableItem once per constraint
 * type. AddTableItem adds a detail table on a new page and links its count from the summary.
 * DisplayReport later reuses app to bring Word to the front.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;
using System.IO;
using GALDEVIOCommon.Objects;
using System.Windows;
using Word = Microsoft.Office.Interop.Word;
using GALDEVIOInternal;

namespace Reports
{
    public class HardContraintsReport : ISPAReport
    {
        /// <summary>
        /// Passed by reference for each optional Word COM argument left unset; AddTableItem uses
        /// this field, while Generate declares its own locals of the same names.
        /// </summary>
        private object missing = System.Type.Missing;
        private object otrue = true;
        private object ofalse = false;
        private ReportUtils reportUtils = new ReportUtils();
        /// <summary>
        /// Suffix for the bookmark names table1, table2 and so on. Generate resets it to 1 for each
        /// new document, and AddTableItem increments it only after adding a detail table, so empty
        /// constraint types use no number.
        /// </summary>
        private int tableId = 1;

        private string lastError = "";
        private bool hadError = false;

        public HardContraintsReport()
        {
        }

        #region ISPAReport Members

        public string Id
        {
            get { return "{08BFEAF5-42F8-417f-89F9-E2ADED28D437}"; }
        }

        public string ReportName
        {
            get { return "Hard Constraints Report"; }
        }

        public string ReportDescription
        {
            get
            {
                return "A custom report that outlines hard constraints such as MFO, MSO, SNLT, FNLT.";

            }
        }

        /// <summary>
        /// Word instance started by the first Generate call and reused for later files and by
        /// DisplayReport; a new one is started only while this is null.
        /// </summary>
        Word._Application app;

        /// <summary>
        /// Brings Word forward only if it is running with an active window. If the user has closed
        /// Word, touching the COM object throws, and the catch returns false with a message in
        /// lastError; hadError is left unchanged.
        /// </summary>
        public bool DisplayReport()
        {
            bool retVal = true;
            try
            {
                if (app != null && app.ActiveWindow != null)
                {
                    OfficeUtils.ForceWordToForeground(app);
                }
            }
            catch(Exception ex)
            {
                retVal = false;
                lastError = ex.Message + ".  You may have already closed Microsoft Word.  To view the report, please select Analyze and save the report.";
            }
            return retVal;
        }

        private void ResetError()
        {
            lastError = "";
            hadError = false;
        }

        public bool RunReport(Dictionary<string, List<IBelrovelTask>> tasks, Dictionary<string, List<Score>> scores, List<string> inputNames, object data)
        {
            // Clears state from an earlier run, so LastError describes only this call.
            ResetError();

            // An empty tasks dictionary fails with a message. The loop follows inputNames, so each
            // name must also be a key of tasks, or the indexer throws KeyNotFoundException, which
            // is not caught here.
            if (tasks.Count > 0)
            {
                foreach (string key in inputNames)
                {
                    // The status date comes from the file's first task; a file with no tasks gets
                    // DateTime.MinValue and still gets a document with a summary of zeros. The
                    // first failing file stops the loop, and outputs already added for earlier
                    // files stay in the list.
                    if (!Generate(tasks[key], tasks[key].Count > 0 ? tasks[key][0].StatusDate : DateTime.MinValue, key))
                    {
                        return false;
                    }

                    // One output per file, named by the file name without its extension; for
                    // example, alpha.mpp gives alpha.
                    FinalOutputs.Add(new OutputDefinition() { HasOutputFile=true, DisplayName = System.IO.Path.GetFileNameWithoutExtension(key), InputName = key, HasOutputDisplay=false, 
                        OutputFileName = "internal", SmallImageFile = "Word.png" });
                }
            }
            else
            {
                lastError = "No tasks to analyze";
                return false;
            }
            
            return !hadError;
        }

        /// <summary>
        /// Returns false on any exception and stores the message and stack trace in lastError;
        /// exceptions raised inside AddTableItem also end up in this catch.
        /// </summary>
        public bool Generate(List<IBelrovelTask> tasks, DateTime statusDate, string fileName)
        {
            object missing = System.Type.Missing;
            object otrue = true;
            object ofalse = false;

            //define a bunch of dictionaires to hold the hard constraints list.
            Dictionary<string, IBelrovelTask> mFOList = new Dictionary<string, IBelrovelTask>();
            // Keyed by UniqueID, so a second task with the same UniqueID and constraint type makes
            // Add throw ArgumentException, and the whole file fails through the catch below.
            Dictionary<string, IBelrovelTask> mSOList = new Dictionary<string, IBelrovelTask>();
            Dictionary<string, IBelrovelTask> sNLTList = new Dictionary<string, IBelrovelTask>();
            Dictionary<string, IBelrovelTask> fNLTList = new Dictionary<string, IBelrovelTask>();

            // Bookmarks belong to one document, so numbering restarts for each file.
            tableId = 1;

            bool retVal = true;

            try
            {
                if (app == null) 
                { 
                    app = reportUtils.StartWord(); 
                }

                // StartWord can give null rather than throw, so a launch failure is reported here
                // with its own message.
                if (app == null)
                {
                    lastError = "Error launching Microsoft Word";
                    return false;
                }

                app.Visible = true;

                string template = System.IO.Path.Combine(GALDEVIOInternal.Win32Helper.GetGALDEVIOTemplateLocation(), "Hard Constraints Report.dot");
                object templateFile = template;
                // Opens the template read-only (third argument true) and without adding it to the
                // recent files list (fourth argument false); all later text and tables are typed
                // into this opened document.
                Word.Document doc = app.Documents.Open(ref templateFile,
                                    ref missing, ref otrue, ref ofalse, ref missing,
                                    ref missing, ref missing, ref missing, ref missing,
                                    ref missing, ref missing, ref missing, ref missing,
                                    ref missing, ref missing, ref missing);

                foreach (IBelrovelTask task in tasks)
                {
                    // Tasks with any other ConstraintType are skipped and appear in no table.
                    switch (task.ConstraintType)
                    {
                        case ConstraintType.MFO:
                            mFOList.Add(task.UniqueID, task);
                            break;
                        case ConstraintType.MSO:
                            mSOList.Add(task.UniqueID, task);
                            break;
                        case ConstraintType.SNLT:
                            sNLTList.Add(task.UniqueID, task);
                            break;
                        case ConstraintType.FNLT:
                            fNLTList.Add(task.UniqueID, task);
                            break;

                    }
                }

                //Insert data into report
                object unit;
                object item;

                //goto last page of report.
                unit = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToLast;
                item = Word.WdGoToItem.wdGoToPage;
                // Goes to the last page, and EndKey with wdStory below then puts the cursor at the
                // very end, so the header follows whatever the template already holds.
                doc.GoTo(ref item, ref unit, ref missing, ref missing);

                // Move to the end and type data
                unit = Word.WdUnits.wdStory;
                doc.ActiveWindow.Selection.EndKey(ref unit, ref missing);
                doc.ActiveWindow.Selection.TypeText("Project Filename: " + fileName);
                doc.ActiveWindow.Selection.TypeParagraph();

                //add status date
                doc.ActiveWindow.Selection.TypeText("Project Status Date:" + statusDate.ToShortDateString());
                doc.ActiveWindow.Selection.TypeParagraph();
                doc.ActiveWindow.Selection.TypeParagraph();

                // Two cells per row and five rows: a header row, then rows 2 to 5 for the four
                // constraint types.
                Word.Table summaryTable = reportUtils.CreateWordTable(doc, 2, 5, Word.WdTableFormat.wdTableFormatElegant);
                summaryTable.Rows[1].Cells[1].Range.Text = "Hard Constraint";
                summaryTable.Rows[1].Cells[2].Range.Text = "Tasks";
                // The last argument picks the date column: finish dates for the two finish
                // constraints and start dates for the two start constraints. The call order sets
                // page order and bookmark numbers. For example, if MFO has 3 tasks and MSO has
                // none, MFO's table is table1 and SNLT's table, if it has tasks, is table2.
                AddTableItem(2, summaryTable, "Must Finish On (Date)", mFOList, doc, true);
                AddTableItem(3, summaryTable, "Must Start On (Date)", mSOList, doc, false);
                AddTableItem(4, summaryTable, "Start No Later Than (Date)", sNLTList, doc, false);
                AddTableItem(5, summaryTable, "Finish No Later Than (Date)", fNLTList, doc, true);

                app.Visible = true;
                OfficeUtils.ForceWordToForeground(app);

            }
            catch (Exception ex)
            {
                lastError = ex.Message + Environment.NewLine + ex.StackTrace;
                retVal = false;
            }

            return retVal;

        }


        /// <summary>
        /// Fills one summary row. With no tasks it writes 0 in column 2. Otherwise it appends a
        /// page break, a heading and a four-column detail table with a header row plus one row per
        /// task. It bookmarks that table and puts the task count in column 2 as a link to the
        /// bookmark. For example, 3 tasks give a 4-row table and a summary cell showing 3.
        /// </summary>
        private void AddTableItem(int row, Word.Table table, string itemName, Dictionary<string, IBelrovelTask> items, Word.Document doc, bool useFinish)
        {

            table.Rows[row].Cells[1].Range.Text = itemName;

            if (items.Count > 0)
            {
                object unit;
                // Move to the end and insert a page break
                unit = Word.WdUnits.wdStory;
                doc.ActiveWindow.Selection.EndKey(ref unit, ref missing);
                object breakType = Word.WdBreakType.wdPageBreak;
                doc.ActiveWindow.Selection.Range.InsertBreak(ref breakType);
                
                // Move to the end and type stuff.
                doc.ActiveWindow.Selection.EndKey(ref unit, ref missing);

                doc.ActiveWindow.Selection.TypeText(itemName);

                Word.Table taskTable = reportUtils.CreateWordTable(doc, 4, items.Count + 1, Word.WdTableFormat.wdTableFormatWeb1);

                // The bookmark spans the new table's range and is the target of the summary link
                // added after the rows are filled.
                object bookmarkname = "table" + tableId.ToString() ;
                object bm = taskTable.Range;
                doc.Bookmarks.Add(bookmarkname.ToString(), ref bm);

                taskTable.Rows[1].Cells[1].Range.Text = "Task";
                taskTable.Rows[1].Cells[2].Range.Text = "ID";
                taskTable.Rows[1].Cells[3].Range.Text = "Unique ID";
                taskTable.Rows[1].Cells[4].Range.Text = itemName;

                int counter = 2;
                foreach (string key in items.Keys)
                {
                    IBelrovelTask task = items[key];
                    // Shows the second '|'-separated part, so "P1|42" gives 42; an ID with no '|'
                    // throws IndexOutOfRangeException, which Generate's catch turns into a failed
                    // file.
                    string[] uids = task.UniqueID.Split(new char[] { '|' });
                    string uid = uids[1];

                    taskTable.Rows[counter].Cells[1].Range.Text = task.Name;
                    taskTable.Rows[counter].Cells[2].Range.Text = task.ID;
                    taskTable.Rows[counter].Cells[3].Range.Text = uid;
                    taskTable.Rows[counter].Cells[4].Range.Text = useFinish ? task.Finish.ToShortDateString() : task.Start.ToShortDateString(); ;
                    counter++;
                }

                object link;
                link = items.Count.ToString();

                // The anchor is the summary row's second cell. The bookmark name is passed as the
                // sub-address, so the link jumps within the document, and the task count is the
                // text shown.
                doc.Hyperlinks.Add(table.Rows[row].Cells[2].Range, ref missing, ref bookmarkname, ref missing, ref link, ref missing);

                // Incremented only here, so the numbers count the non-empty constraint types in
                // call order.
                tableId++;

            }
            else
            {
                table.Rows[row].Cells[2].Range.Text = items.Count.ToString();
            }
        }

        public bool HadError
        {
            get { return hadError; }
        }

        public string LastError
        {
            get { return lastError; }
        }

        public bool NeedsReportSettings
        {
            get { return false; }
        }

        public bool BuiltInRenderer
        {
            get { return true; }
        }

        /// <summary>
        /// Returns a new one-element list on each read.
        /// </summary>
        public List<string> SupportedRenderers
        {
            get { return new List<string>(new string[] { "{6C818566-AED2-43eb-B7ED-43518425623C}" }); }
        }

        List<OutputDefinition> finalOutputs;
        /// <summary>
        /// Created on first read and appended to by RunReport; nothing in this class clears it, so
        /// entries build up over repeated RunReport calls on the same instance.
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
        #endregion
    }
}
