/*
 * Describes a simple list report to the host through ISPAReport. It supplies its Id from
 * ReportTypeIds, a name and a description, and constant flags: it needs report settings and has no
 * built-in renderer. RunReport and DisplayReport return true without touching their arguments, so
 * lastError stays empty and hadError stays false.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;
using Excel = Microsoft.Office.Interop.Excel;
using GALDEVIOCommon.Objects;
using System.Windows;
using GALDEVIOInternal;

namespace Reports
{
    public class SimpleListReport: ISPAReport
    {
        string lastError = "";
        bool hadError = false;

        #region ISPAReport Members

        public string Id
        {
            get { return ReportTypeIds.SimpleListId; }
        }

        public string ReportName
        {
            get { return "Simple List"; }
        }

        public string ReportDescription
        {
            get { return "A row based report where each criteria and corresponding score is listed left to right, one line per criteria."; }
        }

        /// <summary>
        /// Returns true without using tasks, scores, inputNames or data.
        /// </summary>
        public bool RunReport(Dictionary<string, List<IBelrovelTask>> tasks, Dictionary<string, List<Score>> scores, List<string> inputNames, object data)
        {
           return true;
        }

        public bool DisplayReport()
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
        /// Builds a new list of six renderer identifier strings on every read, the longest list
        /// among these reports, so callers may change the returned list freely.
        /// </summary>
        public List<string> SupportedRenderers
        {
            get { return new List<string>(new string[] { "{50B01824-30A3-453c-8E3B-B6A9690840F9}", "{858012B2-1206-4516-A4C7-2BFEDC45A220}",
                "{6F7CCEF9-C347-4e4a-9009-1C9F2D3470CF}", "{92E010F0-5618-4c00-B5B4-39D58A4E1894}",  "{7E77349D-E33D-4458-9736-63CA183E5F8F}", "{6C818566-AED2-43eb-B7ED-43518425623C}"}); }
        }

        public List<OutputDefinition> FinalOutputs
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
