/*
 * Static helpers shared by the renderers. GenerateUniqueFileName chooses an output path that does
 * not overwrite an existing file, GetFieldText turns a template field name into text from a report
 * item's criteria or score, and GetDisplayNames and BuildPathlessInputNames reduce input file
 * paths to bare names for display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GALDEVIOCommon.Objects;
using System.Linq;
using GALDEVIOCommon;

namespace Renderers
{
    public class RendererCommon
    {

        #region Common
        /// <summary>
        /// Builds the output name from the template's base name and the given extension, or the
        /// template's own extension when none is given, and adds 1, 2 and so on until no file
        /// exists at that path. For example, with "C:\T\Report.htm" and "D:\Out", it tries
        /// "D:\Out\Report.htm", then "Report1.htm", then "Report2.htm". The template path needs a
        /// dot after its last backslash, because otherwise Substring receives a negative length and
        /// throws.
        /// </summary>
        public static string GenerateUniqueFileName(string templateDocument, string outputDirectory, string extension)
        {
            // This one directory name is a marker: it is replaced by a Document Output folder
            // under the roaming application data folder, which is created if it is missing.
            if (outputDirectory == "GALDEVIO Document Output")
            {
                outputDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Belrovel Software\\Belrovel Project Analyzer\\Document Output";
                if (!Directory.Exists(outputDirectory))
                {
                    Directory.CreateDirectory(outputDirectory);
                }
            }
            int lastBackslash = templateDocument.LastIndexOf("\\");
            string fileWithoutExtension = templateDocument.Substring(lastBackslash + 1, templateDocument.LastIndexOf(".") - lastBackslash - 1);
            if (string.IsNullOrEmpty(extension))
            {
                extension = Path.GetExtension(templateDocument);
            }
            // The extension is concatenated as given, so it has to include its leading dot, as
            // Path.GetExtension's result does.
            string outputFileName = Path.Combine(outputDirectory, fileWithoutExtension + extension);
            int count = 1;
            while (File.Exists(outputFileName))
            {
                // Make a unique extension
                outputFileName = Path.Combine(outputDirectory, fileWithoutExtension + count.ToString() + extension);
                count++;
            }
            return outputFileName;
        }

        /// <summary>
        /// Matches scorePortion case-insensitively, and any unknown name returns "". For Matrix
        /// reports, "name" and "count" also return "". The key selects the score cell used by
        /// "count" and "score".
        /// </summary>
        public static string GetFieldText(string scorePortion, InternalReportType reportType, ReportOutputItem reportOutputItem, string key)
        {
            string retVal = "";
            switch (scorePortion.ToLower())
            {
                case "name":
                    if (reportType != GALDEVIOCommon.Objects.InternalReportType.Matrix)
                        retVal = reportOutputItem.Criteria.Name;
                    break;
                case "count":
                    if (reportType != GALDEVIOCommon.Objects.InternalReportType.Matrix)
                        retVal = reportOutputItem.Score[key].Matched.ToString();
                    break;
                case "description":
                    retVal = reportOutputItem.Criteria.Description;
                    break;
                case "threshold1":
                    retVal = reportOutputItem.Criteria.LeftValue.ToString();
                    break;
                case "threshold2":
                    retVal = reportOutputItem.Criteria.MiddleValue.ToString();
                    break;
                case "gradetype":
                    retVal = reportOutputItem.Criteria.Grading.ToString();
                    break;
                case "score":
                    var scoreType = reportOutputItem.Criteria.ScoreType;
                    var cellScore = reportOutputItem.Score[key];
                    switch (scoreType)
                    {
                        case ScoreType.TaskCount:
                            if (reportType != GALDEVIOCommon.Objects.InternalReportType.Matrix)
                                retVal = cellScore.Matched.ToString("f0");
                            else
                                retVal = cellScore.Matched.ToString("f0");
                            break;
                        case ScoreType.RawValue:
                            // RawValue score type shows the Raw value, while other non-count types
                            // show Percent with one decimal, e.g. 12.345 gives "12.3".
                            retVal = cellScore.Raw.ToString("f0");
                            break;
                        default:
                            retVal = cellScore.Percent.ToString("f1");
                            break;

                    }
                    break;
            }
            return retVal;
        }




        /// <summary>
        /// Example: ["C:\a\Plan1.mpp", "D:\Plan2.mpp"] gives "Plan1, Plan2".
        /// </summary>
        public static string GetDisplayNames(List<string> keys)
        {

            return String.Join(", ", BuildPathlessInputNames(keys).ToArray());
        }

        /// <summary>
        /// Keeps the input order and any duplicates, removing only the directory and the extension
        /// from each path.
        /// </summary>
        public static List<string> BuildPathlessInputNames(List<String> keys)
        {
            List<string> names = new List<string>();
            keys.ForEach(p =>
                {
                    names.Add(Path.GetFileNameWithoutExtension(p));
                });
            return names;
        }
        #endregion
    }
}
