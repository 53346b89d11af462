/*
 * Implements an output renderer that turns a report into HTML files built from a template.
 * GetDefaultSettings supplies the TemplateFile, OutputDirectory and AdditionalFiles keys, and
 * ShowCustomSettingsForm lets the user edit them and writes the results back into the same
 * dictionary. Initialize copies those settings into fields, and RenderOutput reads only those
 * fields, so Initialize has to run first. RenderOutput resolves the template path and hands the
 * work to an HTMLUserControl, which writes the files and returns their definitions. The
 * definitions are collected in FinalOutputs, every failure path sets lastError, and DoOutputFile
 * opens a produced file through the shell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using Microsoft.Win32;
using System.Linq;

namespace Renderers
{
    public class HTMLDriver : IOutputRenderer
    {
        private string outputFileName = "";
        string lastError = "";
        /// <summary>
        /// Template path from the TemplateFile setting; RenderOutput may replace it with a path
        /// resolved against the install location.
        /// </summary>
        string fileName = "";
        string outputDirectory = "";
        string additionalFilesString = "";
        /// <summary>
        /// Parsed from the semicolon-separated AdditionalFiles setting; it stays an empty list when
        /// that setting is missing or empty.
        /// </summary>
        List<string> additionalFiles = new List<string>();
        /// <summary>
        /// Defaults to true and keeps its current value whenever the CreateTaskSheets setting is
        /// absent or empty.
        /// </summary>
        bool createTaskSheet = true;

        #region Properties

        public event OutputRequestDelegate OutputRequest;

        public string LastError
        {
            get { return lastError; }
        }

        public string ImageFileName
        {
            get
            {
                return "Project-64.png";
            }
        }

        public string SmallImageFileName
        {
            get { return "web.png"; }
        }

        public string RendererName
        {
            get
            {
                return "HTML/Web";
            }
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

        public bool CanCopy
        {
            get { return false; }
        }

        public bool CanPrint
        {
            get { return false; }
        }

        List<OutputDefinition> finalOutputs;
        /// <summary>
        /// Created on first access. RenderOutput only adds to it, including "Error" entries on
        /// failure, so entries from earlier calls remain.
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

        public string Id
        {
            get { return "{6F7CCEF9-C347-4e4a-9009-1C9F2D3470CF}"; }
        }
        #endregion

        #region Methods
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
        /// Seeds the settings dialog from the dictionary and, only when the user accepts, writes
        /// all four keys back and returns true. A missing key makes TryGetValue set its local to
        /// null, and the IsNullOrEmpty checks allow for that. The createTaskSheet field is updated
        /// from the dictionary even when the dialog is cancelled.
        /// </summary>
        public bool ShowCustomSettingsForm(ref Dictionary<string, string> settings)
        {
            string templateFile = "";
            string outputDir = "";
            string additionalFilesString = "";
            string createTaskString = "";

            bool retVal = false;

            settings.TryGetValue("TemplateFile", out templateFile);
            settings.TryGetValue("OutputDirectory", out outputDir);
            settings.TryGetValue("AdditionalFiles", out additionalFilesString);
            settings.TryGetValue("CreateTaskSheets", out createTaskString);
            if (!String.IsNullOrEmpty(createTaskString))
            {
                // Boolean.Parse accepts only "true" or "false" in any letter case and throws
                // FormatException for any other value.
                createTaskSheet = Boolean.Parse(createTaskString);
            }
            // Display the dialog
            HTMLDriverSettings settingsForm = new HTMLDriverSettings();
            settingsForm.OutputDirectory = outputDir;
            settingsForm.TemplateDocument = templateFile;
            settingsForm.CreateTaskSheets = createTaskSheet;
            if (!String.IsNullOrEmpty(additionalFilesString))
            {
                // Split keeps empty entries, so "a.png;;b.png" gives three items, one of them
                // empty.
                settingsForm.AdditionalFiles = additionalFilesString.Split(';').ToList();
            }
            if (settingsForm.ShowDialog() == true)
            {
                templateFile = settingsForm.TemplateDocument;
                outputDir = settingsForm.OutputDirectory;

                // Now grab other values...
                settings["TemplateFile"] = settingsForm.TemplateDocument;
                settings["OutputDirectory"] = settingsForm.OutputDirectory;
                // Joins with ';' so the value round-trips through the Split calls here and in
                // Initialize; for example, two paths become "p1;p2".
                settings["AdditionalFiles"] = String.Join(";", settingsForm.AdditionalFiles.ConvertAll<string>(p => p.ToString()).ToArray());
                // bool.ToString produces "True" or "False", which Boolean.Parse reads back.
                settings["CreateTaskSheets"] = settingsForm.CreateTaskSheets.ToString();

                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Copies the settings into the fields that RenderOutput uses and always returns true. A
        /// key that is absent leaves its string field null, and a later RenderOutput then treats a
        /// null template as undefined.
        /// </summary>
        public bool Initialize(Dictionary<string, string> settings)
        {
            var retVal = true;
            string createTaskString = "";
            settings.TryGetValue("TemplateFile", out fileName);
            settings.TryGetValue("OutputDirectory", out outputDirectory);
            settings.TryGetValue("AdditionalFiles", out additionalFilesString);
            settings.TryGetValue("CreateTaskSheets", out createTaskString);
            if (!String.IsNullOrEmpty(additionalFilesString))
            {
                additionalFiles = additionalFilesString.Split(';').ToList();
            }
            if (!String.IsNullOrEmpty(createTaskString))
            {
                createTaskSheet = Boolean.Parse(createTaskString);
            }
            return retVal;
        }

        public bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalReportInformation)
        {
            bool retVal = true;

            try
            {
                // An empty report is rejected before any template lookup, with an Error entry
                // added to FinalOutputs.
                if (reportOutput.OutputItems.Count() == 0)
                {
                    FinalOutputs.Add(new OutputDefinition() { DisplayName = "Error", HasOutputDisplay = false, HasOutputFile = false });
                    lastError = "No report items to generate";
                    return false;
                }
                if (File.Exists(fileName) == false)
                {
                    // Possibly this is just the file name, which means the default location...
                    if (string.IsNullOrEmpty(fileName))
                    {
                        FinalOutputs.Add(new OutputDefinition() { DisplayName = "Error", HasOutputDisplay = false, HasOutputFile = false });
                        lastError = "No output template file defined.";
                        return false;
                    }
                    // A name that is not found is tried relative to the install location, so
                    // "Templates\x.htm" becomes "<install>\Templates\x.htm". Path.Combine returns
                    // the second argument unchanged when it is rooted. The field is overwritten,
                    // so later calls use the combined path.
                    fileName = System.IO.Path.Combine(GALDEVIOInternal.Win32Helper.GetGALDEVIOLocation(), fileName);
                    if (File.Exists(fileName) == false)
                    {
                        FinalOutputs.Add(new OutputDefinition() { DisplayName = "Error", HasOutputDisplay = false, HasOutputFile = false });
                        lastError = "Unable to locate template file " + fileName;
                        return false;
                    }
                }
                HTMLUserControl ucHtmlOutput = new HTMLUserControl();
                ucHtmlOutput.Show();
                // Returned definitions are added to FinalOutputs before the error check, so
                // partial results are kept even when the control reports an error.
                var outputDefinitions = ucHtmlOutput.GenerateHTMLFiles(reportOutput, fileName, outputDirectory, additionalFiles, createTaskSheet);
                FinalOutputs.AddRange(outputDefinitions);
                // The user control is closed on failure too, before returning.
                if (ucHtmlOutput.LastError.Length > 0)
                {
                     lastError = ucHtmlOutput.LastError;
                     ucHtmlOutput.Close();
                     return false;
                }
                // Close the form once we're done...
                ucHtmlOutput.Close();
                // Zero definitions counts as failure even when the control reported no error text.
                if (outputDefinitions.Count == 0)
                {
                   lastError = ucHtmlOutput.LastError;
                   return false;
                }
            }
            catch (Exception exc)
            {
                // Stores the stack trace together with the message, so LastError can span several
                // lines.
                lastError = exc.Message + Environment.NewLine + exc.StackTrace;
                retVal = false;
            }
            return retVal;
        }

         /// <summary>
         /// HTML output has no in-app display; results are opened as files through DoOutputFile
         /// instead.
         /// </summary>
         public System.Windows.Controls.UserControl DoOutputDisplay(OutputDefinition outputDefinition)
        {
            return null;
        }

        /// <summary>
        /// Process.Start with a file path opens the file in the application associated with its
        /// type, for example a browser for .htm. Any exception is turned into a false result with
        /// the message in lastError.
        /// </summary>
        public bool DoOutputFile(OutputDefinition outputDefinition)
        {
            var retVal = true;
            try
            {
                System.Diagnostics.Process.Start(outputDefinition.OutputFileName);
            }
            catch (Exception exc)
            {
                lastError = exc.Message;
                retVal = false;
            }
            return retVal;
        }
        public bool HasDefaultSettings
        {
            get { return true; }
        }
        /// <summary>
        /// Contains no CreateTaskSheets key, so a renderer initialized from these defaults keeps
        /// createTaskSheet at its current value, which is true initially.
        /// </summary>
        public Dictionary<string, string> GetDefaultSettings(string reportId)
        {
            return new Dictionary<string, string>() { 
                {"TemplateFile", GetDefaultTemplate(reportId)},  
                {"OutputDirectory", GALDEVIOInternal.Win32Helper.GetGALDEVIODocumentOutputLocation()},
                {"AdditionalFiles", String.Join(";",GetAdditionalFiles(reportId).ConvertAll<string>(p => p.ToString()).ToArray())}
            };
        }

        /// <summary>
        /// Maps the three known report type ids to template paths under the install location. Any
        /// other id gives "", which RenderOutput rejects with "No output template file defined."
        /// </summary>
        private string GetDefaultTemplate(string reportId)
        {
            var retVal = "";
            if (reportId == GALDEVIOInternal.ReportTypeIds.SimpleListId)
            {
                retVal = System.IO.Path.Combine(GALDEVIOInternal.Win32Helper.GetGALDEVIOLocation(), "Templates\\Simple List\\Web\\Simple-List-Report-Template-Style-1.htm");
            }
            else if (reportId == GALDEVIOInternal.ReportTypeIds.MatrixId)
            {
                retVal = System.IO.Path.Combine(GALDEVIOInternal.Win32Helper.GetGALDEVIOLocation(), "Templates\\Matrix\\Web\\Matrix-Report-Template-Style-1.htm");
            }
            else if (reportId == GALDEVIOInternal.ReportTypeIds.ComparisonId)
            {
                retVal = System.IO.Path.Combine(GALDEVIOInternal.Win32Helper.GetGALDEVIOLocation(), "Templates\\Comparison\\Web\\Comparison-Report-Template-Style-1.htm");
            }
            return retVal;

        }

        /// <summary>
        /// Returns the same two image paths for every reportId.
        /// </summary>
        private List<string> GetAdditionalFiles(string reportId)
        {
            return new List<string>(){
                System.IO.Path.Combine(GALDEVIOInternal.Win32Helper.GetGALDEVIOLocation(), "Templates\\Simple List\\Web\\ScorecardTemplate_Bottom-Style-1.png"),
                System.IO.Path.Combine(GALDEVIOInternal.Win32Helper.GetGALDEVIOLocation(), "Templates\\Simple List\\Web\\ScorecardTemplate_Top-Style-1.png")
            };

        }
        #endregion

    }
}
