/*
 * Describes a matrix report to the host through ISPAReport. It supplies its Id from ReportTypeIds,
 * a name and a description, and constant flags: it needs report settings and has no built-in
 * renderer. RunReport and DisplayReport return true without reading their arguments, so lastError
 * and hadError keep their initial empty and false values.
 */
using System;
using System.Collections.Generic;
using GALDEVIOCommon;
using System.Windows.Media;
using Excel=Microsoft.Office.Interop.Excel;
using GALDEVIOCommon.Objects;
using System.Windows;
using GALDEVIOInternal;

namespace Reports
{
    public class MatrixReport: ISPAReport
    {
        string lastError = "";
        bool hadError = false;

        #region ISPAReport Members

        public string Id
        {
            get { return ReportTypeIds.MatrixId; }
        }

        public string ReportName
        {
            get { return "Matrix"; }
        }

        public string ReportDescription
        {
            get { return "A table based report where the results of two criteria are cross sectioned."; }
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

        /// <summary>
        /// Builds a new list of four renderer identifier strings on every read, so callers may
        /// change the returned list without affecting later reads.
        /// </summary>
        public List<string> SupportedRenderers
        {
            get { return new List<string>(new string[] { "{50B01824-30A3-453c-8E3B-B6A9690840F9}", "{6F7CCEF9-C347-4e4a-9009-1C9F2D3470CF}", "{92E010F0-5618-4c00-B5B4-39D58A4E1894}", "{6C818566-AED2-43eb-B7ED-43518425623C}"}); }
        }

        public List<OutputDefinition> FinalOutputs
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
