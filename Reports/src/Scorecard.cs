/*
 * Describes a scorecard report to the host through ISPAReport. Its Id is a literal string rather
 * than a ReportTypeIds value, and its flags say it needs report settings and has no built-in
 * renderer. RunReport and DisplayReport return true without doing any work, so the error fields
 * keep their initial values.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using System.Windows;

namespace Reports
{
    public class Scorecard: ISPAReport
    {
        string lastError = "";
        bool hadError = false;

        #region ISPAReport Members

        public string Id
        {
            get { return "{CEC25E60-6D04-49c1-B167-18C2A7500731}"; }
        }

        public string ReportName
        {
            get { return "Scorecard"; }
        }

        public string ReportDescription
        {
            get { return "A simple list of items displayed in the standard Belrovel scorecard format."; }
        }

        public bool DisplayReport()
        {
            return true;
        }

        /// <summary>
        /// Returns true without reading its arguments.
        /// </summary>
        public bool RunReport(Dictionary<string, List<IBelrovelTask>> tasks, Dictionary<string, List<Score>> scores, List<string> inputNames, object data)
        {
            return true;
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
            get { return true; }
        }

        public bool BuiltInRenderer
        {
            get { return false; }
        }

        #endregion

        #region ISPAReport Members


        /// <summary>
        /// Returns a new one-element list of renderer identifiers on each read.
        /// </summary>
        public List<string> SupportedRenderers
        {
            get { return new List<string>(new string[] { "{7E77349D-E33D-4458-9736-63CA183E5F8F}" }); }
        }

        public List<OutputDefinition> FinalOutputs
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
