/*
 * Checks the Hard Constraints report in two ways: run through the program's analyze command on two
 * plans, and called directly through RunReport on one plan's tasks. The direct route goes through
 * the Run helper, which runs the report, gets the report's Word application from a private field
 * by reflection, saves the active document and returns its lines after the first two. The tests
 * then compare those lines with the expected summary table and detail tables. A run with no input
 * must fail, set LastError and leave FinalOutputs empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using GALDEVIOInternal.Objects;
using Reports;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace GALDEVIO.Tests
{
    /// <summary>
    /// The Hard Constraints report (Reports) on data/Reports.mpp, through the start and on its own; its
    /// Word document is read back in the Word stand-in's plain form.
    /// </summary>
    public class ReportsTests
    {
        /// <summary>
        /// Resolved against the test assembly's folder, so the tests do not depend on the current
        /// directory.
        /// </summary>
        static readonly string Plan = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Reports.mpp");
        const string HardConstraintsId = "{08BFEAF5-42F8-417f-89F9-E2ADED28D437}";

        [Fact]
        public void AnalyzeRunsTheReportOncePerPlan()
        {
            // The folder is reused between runs; CreateDirectory does nothing if it already
            // exists, and both files below are overwritten.
            string dir = Path.Combine(Path.GetTempPath(), "ReportsTests");
            Directory.CreateDirectory(dir);
            var projects = new ProjectSetItem { Name = "plans" };
            projects.ProjectFiles.Add(new ProjectFileSet { FileName = Plan });
            // A second plan, so the expected output must show one Output line per plan, in the
            // order the plans were added.
            projects.ProjectFiles.Add(new ProjectFileSet { FileName = EngineTests.Plan });
            var reports = new ReportSetItem();
            reports.ReportItems.Add(new ReportItem { ReportName = "Hard Constraints", ReportId = HardConstraintsId });
            var analysis = new AnalysisSetItems();
            analysis.AnalysisSets.Add(new AnalysisSetItem { AnalysisSetName = "set", ProjectSets = new List<ProjectSetItem> { projects }, ReportItems = new List<ReportSetItem> { reports } });
            string analysisFile = Path.Combine(dir, "analysis.xml"), criteriaFile = Path.Combine(dir, "criteria.spac");
            // The using block closes the writer and flushes the XML before Program.Run reads the
            // file.
            using (var writer = new StreamWriter(analysisFile))
                new XmlSerializer(typeof(AnalysisSetItems)).Serialize(writer, analysis);
            // An empty criteria list still gives analyze a criteria file it can open.
            new CriteriaFileManager().Save(new List<Criteria>(), criteriaFile);
            var output = new StringWriter();

            Assert.Equal(0, Program.Run(new[] { "analyze", analysisFile, criteriaFile }, output));

            string text = output.ToString();
            // Removing carriage returns lets the expected text use plain newlines whatever line
            // ending the program writes.
            Assert.Contains("Report: Hard Constraints Report\nOutput: Reports -> internal\nOutput: Engine -> internal\n", text.Replace("\r", ""));
        }

        static List<string> Run(HardContraintsReport report, List<IBelrovelTask> tasks)
        {
            // Tasks are keyed by plan path and the scores are empty; LastError becomes the
            // assertion message, so a failing report shows its own error.
            Assert.True(report.RunReport(new Dictionary<string, List<IBelrovelTask>> { { Plan, tasks } }, new Dictionary<string, List<Score>>(), new List<string> { Plan }, null), report.LastError);
            // GetField returns null if the private field "app" is renamed, and GetValue then
            // throws a NullReferenceException.
            var word = (Word.Application)typeof(HardContraintsReport).GetField("app", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(report);
            // One fixed temp path, so each call overwrites the previous document.
            string saved = Path.Combine(Path.GetTempPath(), "HardConstraints.doc");
            word.ActiveDocument.SaveAs(saved);
            // The template's title and introduction come first.
            return File.ReadAllLines(saved).Skip(2).ToList();
        }

        /// <summary>
        /// Builds expected dates in the current culture's short date form, so 2026-04-07 becomes
        /// 4/7/2026 under en-US.
        /// </summary>
        static string Day(string date) => DateTime.Parse(date).ToShortDateString();

        [Fact]
        public void DocumentListsTheTasksOfEachConstraint()
        {
            EngineTests.Extraction extraction = EngineTests.Extract(new ProjectFileSet { FileName = Plan });

            List<string> lines = Run(new HardContraintsReport(), extraction.Tasks);

            // The summary lists each constraint with its task count as a link to its numbered
            // table, here Must Finish On with 2 tasks in table1. Each table then follows on a new
            // page with a heading and a bookmark, and the lines end with an empty line.
            Assert.Equal(new[] {
                "Project Filename: " + Plan, "Project Status Date:" + Day("2026-04-01"), "",
                "[Table wdTableFormatElegant]", "Hard Constraint\tTasks",
                "Must Finish On (Date)\t[[2|#table1]]", "Must Start On (Date)\t[[1|#table2]]",
                "Start No Later Than (Date)\t[[1|#table3]]", "Finish No Later Than (Date)\t[[1|#table4]]", "[/Table]",
                "[PageBreak]", "Must Finish On (Date)", "[Bookmark table1]", "[Table wdTableFormatWeb1]", "Task\tID\tUnique ID\tMust Finish On (Date)",
                "Inspect\t5\t25\t" + Day("2026-04-07"), "Handover\t6\t26\t" + Day("2026-04-08"), "[/Table]",
                "[PageBreak]", "Must Start On (Date)", "[Bookmark table2]", "[Table wdTableFormatWeb1]", "Task\tID\tUnique ID\tMust Start On (Date)",
                "Frame\t2\t22\t" + Day("2026-03-09"), "[/Table]",
                "[PageBreak]", "Start No Later Than (Date)", "[Bookmark table3]", "[Table wdTableFormatWeb1]", "Task\tID\tUnique ID\tStart No Later Than (Date)",
                "Roof\t3\t23\t" + Day("2026-03-23"), "[/Table]",
                "[PageBreak]", "Finish No Later Than (Date)", "[Bookmark table4]", "[Table wdTableFormatWeb1]", "Task\tID\tUnique ID\tFinish No Later Than (Date)",
                "Walls\t4\t24\t" + Day("2026-04-03"), "[/Table]", "" }, lines);
        }

        [Fact]
        public void ConstraintWithoutTasksIsCountedZeroAndGetsNoTable()
        {
            EngineTests.Extraction extraction = EngineTests.Extract(new ProjectFileSet { FileName = Plan });

            // Dropping the Must Start On tasks leaves that constraint with nothing to list.
            List<string> lines = Run(new HardContraintsReport(), extraction.Tasks.Where(t => t.ConstraintType != ConstraintType.MSO).ToList());

            Assert.Contains("Must Start On (Date)\t0", lines);
            // Assert.Contains on a list compares whole elements, so the summary row with its tab
            // and 0 passes while the bare heading line must not be present.
            Assert.DoesNotContain("Must Start On (Date)", lines);
            // The tables that follow are numbered on without a gap.
            Assert.Contains("Start No Later Than (Date)\t[[1|#table2]]", lines);
            // Only three detail tables remain out of four.
            Assert.Equal(3, lines.Count(l => l == "[Table wdTableFormatWeb1]"));
        }

        [Fact]
        public void NoTasksFailsWithItsError()
        {
            var report = new HardContraintsReport();

            // Empty task, score and plan inputs, with no tasks to analyze.
            Assert.False(report.RunReport(new Dictionary<string, List<IBelrovelTask>>(), new Dictionary<string, List<Score>>(), new List<string>(), null));
            Assert.Equal("No tasks to analyze", report.LastError);
            Assert.Empty(report.FinalOutputs);
        }
    }
}
