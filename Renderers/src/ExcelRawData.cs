/*
 * Writes report results to text files, one per project key, and later opens them with the shell.
 * Settings come in as a string dictionary with FileName and Overwrite, through Initialize, the
 * settings dialog or GetDefaultSettings. RenderOutput calls ProduceOutput for every key.
 * ProduceOutput picks a file name through GetNextFileName and writes either a tab-separated list
 * of criterion scores or a comma-separated matrix of shared matched ids. Each written file is
 * recorded in FinalOutputs, which GetNextFileName also reads to avoid reusing a name, and any
 * false result leaves its reason in lastError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using GALDEVIOInternal;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using Microsoft.Office.Interop.Excel;

namespace Renderers
{
    /// <summary>
    /// A file-only renderer: it has no on-screen display and does not support copy or print.
    /// </summary>
    public class ExcelRawData : GALDEVIOCommon.IOutputRenderer
    {
        #region IOutputRenderer Members

        public event GALDEVIOCommon.OutputRequestDelegate OutputRequest;

        public string LastError
        {
            get { return lastError; }
        }

        /// <summary>
        /// Target path for the first file. Initialize and the settings dialog replace it with the
        /// FileName setting, and GetNextFileName derives numbered alternatives from it.
        /// </summary>
        private string fileName = "galdevio.xls";
        /// <summary>
        /// When true, an existing file at fileName may be replaced, but only if FinalOutputs does
        /// not already list that name.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// Path of the file most recently written by ProduceOutput. RenderOutput copies it into
        /// finalReportInfo and into a FinalOutputs entry after each key.
        /// </summary>
        private string outputFileName = "";
        /// <summary>
        /// Holds the message behind the most recent false return from RenderOutput or DoOutputFile.
        /// </summary>
        private string lastError = "";

        public string Id
        {
            // Fixed identifier for this renderer, returned unchanged on every call.
            get { return "{858012B2-1206-4516-A4C7-2BFEDC45A220}"; }
        }

        public string RendererName
        {
            get { return "Excel (Raw)"; }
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

        public bool RequiresOutput
        {
            get { return false; }
        }

        public string ImageFileName
        {
            get { return "Excel-64.png"; }
        }

        public string SmallImageFileName
        {
            get { return "excel.png"; }
        }

        public bool HasCustomSettings
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the current values from settings into the fields and shows the dialog prefilled
        /// with them. On OK it writes the edited values back to both the fields and the dictionary
        /// and returns true. On cancel it returns false, but the fields keep the values read from
        /// the dictionary.
        /// </summary>
        public bool ShowCustomSettingsForm(ref Dictionary<string, string> settings)
        {
            string strOverwrite = "";
            bool bConfigured = false;

            // TryGetValue writes default(string), which is null, into fileName when the key is
            // absent, so the previous value is not kept.
            settings.TryGetValue("FileName", out fileName);

            if (settings.TryGetValue("Overwrite", out strOverwrite))
                overwrite = Convert.ToBoolean(strOverwrite);

            ExcelDriverSettings exDS = new ExcelDriverSettings();
            exDS.Overwrite = overwrite;
            exDS.FileName = fileName;
            if (exDS.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                overwrite = exDS.Overwrite;
                fileName = exDS.FileName;

                settings["FileName"] = exDS.FileName;
                settings["Overwrite"] = exDS.Overwrite.ToString();

                bConfigured = true;
            }

            return bConfigured;
        }

        /// <summary>
        /// Reads the same two settings as the dialog path, without showing any UI, and returns true
        /// once reading completes.
        /// </summary>
        public bool Initialize(Dictionary<string, string> settings)
        {
            string strOverwrite = "";

            settings.TryGetValue("FileName", out fileName);

            if (settings.TryGetValue("Overwrite", out strOverwrite))
                overwrite = Convert.ToBoolean(strOverwrite);

            return true;
        }

        /// <summary>
        /// Produces one file per project key, in order, and stops at the first key whose
        /// ProduceOutput fails, returning false without recording that key. Exceptions are caught
        /// and their message stored in lastError. Files and FinalOutputs entries from earlier keys
        /// remain.
        /// </summary>
        public bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalReportInfo)
        {
            // An empty item list is rejected before any file is created.
            if (reportOutput.OutputItems.Count() == 0)
            {
                lastError = "No report items to generate";
                return false;
            }

            bool bSuccess = true;

            try
            {
                foreach (string strKey in reportOutput.ProjectKeys)
                {
                    if (!ProduceOutput(reportOutput, strKey))
                        return false;

                    // Overwritten for every key, so after the loop finalReportInfo names the last
                    // file written.
                    finalReportInfo.FileName = outputFileName;

                    // Nothing here clears FinalOutputs, so entries build up across calls.
                    // GetNextFileName relies on these entries to decide whether an existing file
                    // may be reused.
                    FinalOutputs.Add(
                        new GALDEVIOCommon.Objects.OutputDefinition()
                        {
                            HasOutputFile = true,
                            InputName = strKey,
                            DisplayName = Path.GetFileNameWithoutExtension(strKey),
                            HasOutputDisplay = false,
                            OutputFileName = outputFileName
                        });
                }
            }
            catch (Exception x)
            {
                lastError = x.Message;
                bSuccess = false;
            }

            return bSuccess;
        }

        /// <summary>
        /// Writes the report for one project key, choosing the layout from the report type id. It
        /// returns false with lastError set when the id is unknown. IO and lookup errors propagate
        /// to RenderOutput.
        /// </summary>
        private bool ProduceOutput(ReportOutput reportOutput, string key)
        {
            StringBuilder sb = new StringBuilder();

            // Must run before the writer opens. StreamWriter with append set to false creates or
            // truncates the chosen file.
            outputFileName = GetNextFileName();

            using (StreamWriter writer = new StreamWriter(outputFileName, false))
            {
                // An id that is in the table but is neither SimpleList nor Matrix falls through
                // both branches and leaves an empty file with a true result.
                if (!ReportTypeIds.ReportType.ContainsKey(reportOutput.ReportTypeId))
                {
                    lastError = "Unsupported report type of ID: " + reportOutput.ReportTypeId;
                    return false;
                }

                // Get the report type
                InternalReportType reportType = ReportTypeIds.ReportType[reportOutput.ReportTypeId];

                if (reportType== InternalReportType.SimpleList)
                {
                    // Header of six quoted, tab-separated columns, matching the six fields
                    // appended for each item below.
                    sb.AppendLine("\"Name\"\t\"Tasks\"\t\"Threshold 1\"\t\"Threshold 2\"\t\"Score\"\t\"Grade Type\"");
                    
                    // One line per item. The Score indexer, by key, selects this project's score.
                    foreach (ReportOutputItem outputItem in reportOutput.OutputItems)
                    {
                        // Extract the score for the strength criterion
                        Score score = outputItem.Score[key];

                        // Retrieve the criteria object for a detailed breakdown
                        Criteria crit = outputItem.Criteria;

                        /*retrieve the correct score to display*/
                        float scoreValue = 0;
                        // The Score column follows the criterion's ScoreType: matched task count,
                        // percentage or raw value. Any other type uses the percentage, and the
                        // value is formatted with the current culture, so a percentage of 42.5 is
                        // written as "42.5" under an English culture.
                        switch (crit.ScoreType)
                        {
                            case ScoreType.TaskCount:
                                scoreValue = score.Matched;
                                break;
                            case ScoreType.Percentage:
                            default:
                                scoreValue = (float)score.Percent;
                                break;
                            case ScoreType.RawValue:
                                scoreValue = score.Raw;
                                break;
                        }

                        if (score != null)
                        {
                            sb.Append("\"" + crit.Name + "\"" + "\t");
                            // The Tasks column always holds the matched count, whatever the
                            // ScoreType. The Score column holds the value chosen above.
                            sb.Append("\"" + score.Matched.ToString() + "\"" + "\t");
                            sb.Append("\"" + crit.LeftValue.ToString() + "\"" + "\t");
                            sb.Append("\"" + crit.MiddleValue.ToString() + "\"" + "\t");
                            sb.Append("\"" + scoreValue.ToString() + "\"" + "\t");
                            // The last field ends the line with Environment.NewLine instead of a
                            // tab.
                            sb.Append("\"" + crit.Grading.ToString() + "\"" + System.Environment.NewLine);
                        }

                    }

                    // The whole body is written in one call once every item has been appended.
                    writer.Write(sb.ToString());
                }
                else if (reportType == InternalReportType.Matrix)
                {
                    #region TaskStructure output

                    /* find the rows and the columns belonging to each */
                    SortedDictionary<int, Dictionary<ReportOutputItem, List<ReportOutputItem>>> rows
                        = new SortedDictionary<int, Dictionary<ReportOutputItem, List<ReportOutputItem>>>();
                    // Maps each row number to a one-entry dictionary: the row item mapped to the
                    // list of every item with a positive ColumnNumber. Items with RowNumber 0 or
                    // below are not rows, and SortedDictionary orders rows ascending. Two items
                    // with the same RowNumber make Add throw ArgumentException, which RenderOutput
                    // reports through lastError.
                    foreach (ReportOutputItem outputItem in reportOutput.OutputItems)
                        if (outputItem.RowNumber > 0)
                        {
                            Dictionary<ReportOutputItem, List<ReportOutputItem>> rowdict
                                = new Dictionary<ReportOutputItem, List<ReportOutputItem>>();
                            rows.Add(outputItem.RowNumber, rowdict);

                            List<ReportOutputItem> columns = new List<ReportOutputItem>();
                            rowdict.Add(outputItem, columns);

                            // Every row gets the same columns, in OutputItems order. The new List
                            // copies the sequence before it is enumerated.
                            foreach (ReportOutputItem columnScore in new List<ReportOutputItem> (reportOutput.OutputItems))
                                if (columnScore.ColumnNumber > 0)
                                    columns.Add(columnScore);
                        }

                    // The header is built only while the first, lowest-numbered row is processed,
                    // because all rows share the same columns.
                    bool bHeaderFinished = false;
                    StringBuilder headerLine = new StringBuilder();
                    StringBuilder bodyLines = new StringBuilder();

                    /* go through each project row by row */
                    foreach (int rowNumber in rows.Keys)
                    {
                        /* store the the row being worked on, then extract the definition for
                         * the row  */
                        Dictionary<ReportOutputItem, List<ReportOutputItem>> row
                            = rows[rowNumber];
                        // Single succeeds because each row dictionary was created with exactly one
                        // key.
                        ReportOutputItem rowDefinition = row.Keys.Single<ReportOutputItem>();

                        // The first cell of each body line is the row criterion's name. Cells are
                        // separated by commas, and each line ends with a trailing comma.
                        bodyLines.Append("\"" + rowDefinition.Criteria.Name + "\"" + ",");

                        if (!bHeaderFinished)
                        {
                            // The empty leading header cell lines up with the row-name column.
                            headerLine.Append(",");
                        }

                        foreach (ReportOutputItem columnScore in row[rowDefinition])
                        {
                            // Each cell counts the row's matched ids that also appear among the
                            // column's matched ids. For example, row ids {a,b,c} and column ids
                            // {b,c,d} give "2".
                            List<string> rawData = rowDefinition.Score[key].MatchedIds;
                            List<string> filteredRawData = rawData.Where(v => columnScore.Score[key].MatchedIds.Contains(v)).ToList();
                            
                            /* make the header string */
                            if (!bHeaderFinished)
                            {
                                headerLine.Append("\"" + columnScore.Criteria.Name + "\"" + ",");
                            }

                            bodyLines.Append("\"" + filteredRawData.Count.ToString() + "\"" + ",");
                        }
                        bodyLines.AppendLine();
                        // After the first row the header is complete, so later rows only add body
                        // cells.
                        bHeaderFinished = true;
                    }

                    // The header goes before the body. With no qualifying rows both are empty, and
                    // the file holds only a line break.
                    writer.WriteLine(headerLine.ToString());
                    writer.Write(bodyLines.ToString());

                    #endregion
                }
            }

            return true;
        }

        /// <summary>
        /// Return an alternate file name if there's already a file at our 
        /// target file name
        /// </summary>
        /// <returns></returns>
        private string GetNextFileName()
        {
            // Unless overwriting is set, or the file was written by this renderer already (by an
            // earlier project key): "galdevio.xls" existing leads to "galdevio1.xls", then
            // "galdevio2.xls" and so on until a free name is found.
            string resultFileName = fileName;
            if (File.Exists(fileName) && (!overwrite || FinalOutputs.Exists(o => o.OutputFileName == fileName)))
            {
                int fileCount = 1;
                do
                {
                    // For a bare name, Path.GetDirectoryName returns an empty string, so Combine
                    // yields a numbered bare name in the current directory.
                    resultFileName = Path.Combine(Path.GetDirectoryName(fileName),
                        Path.GetFileNameWithoutExtension(fileName) +
                        fileCount.ToString() + Path.GetExtension(fileName));
                    // Numbering starts at 1 on every call, so a numbered name whose file has since
                    // been deleted is picked again.
                    ++fileCount;
                }
                while (File.Exists(resultFileName));
            }
            return resultFileName;
        }

        /// <summary>
        /// No on-screen view; every OutputDefinition from RenderOutput declares HasOutputDisplay
        /// false.
        /// </summary>
        public System.Windows.Controls.UserControl DoOutputDisplay(GALDEVIOCommon.Objects.OutputDefinition outputDefinition)
        {
            return null;
        }

        /// <summary>
        /// Starts the recorded file with the shell "Open" verb, so the program registered for its
        /// extension shows it. A start failure, such as a missing file or no association, returns
        /// false with lastError set.
        /// </summary>
        public bool DoOutputFile(OutputDefinition outputDefinition)
        {
            bool bSuccess = true;
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = outputDefinition.OutputFileName;
                process.StartInfo.Verb = "Open";
                process.Start();
                // Dispose releases only the Process object; the started program keeps running.
                process.Dispose();
            }
            catch (Exception x)
            {
                lastError = x.Message;
                bSuccess = false;
            }

            return bSuccess;

        }

        public bool CanCopy
        {
            get { return false; }
        }

        public bool CanPrint
        {
            get { return false; }
        }

        public void DoCopy()
        {
        }

        public void DoPrint()
        {
        }



        public bool HasDefaultSettings
        {
            get { return true; }
        }

        private List<GALDEVIOCommon.Objects.OutputDefinition> finalOutputs;
        /// <summary>
        /// Created on first access, so every caller gets the same list and never null.
        /// </summary>
        public List<GALDEVIOCommon.Objects.OutputDefinition> FinalOutputs
        {
            get {
                if (finalOutputs == null)
                    finalOutputs = new List<GALDEVIOCommon.Objects.OutputDefinition>();
                return finalOutputs;
            }
        }

        /// <summary>
        /// reportId is not used. The defaults are RawOutput.xls in the documents output folder with
        /// overwrite on, stored in the same string forms that Initialize parses.
        /// </summary>
        public Dictionary<string, string> GetDefaultSettings(string reportId)
        {
            Dictionary<string,string> settings = new Dictionary<string,string>();
            settings.Add("FileName", System.IO.Path.Combine(Win32Helper.GetGALDEVIODocumentOutputLocation(), "RawOutput.xls"));
            settings.Add("Overwrite", true.ToString());
            return settings;
        }

        #endregion
    }
}
