/*
 * Checks GALDEVIOInternal's pieces one at a time, each through its public entry point. Files are
 * written under unique temp names so tests do not collide. Saved data is read back through a fresh
 * manager to show it survives the round trip. Some tests use shared instances: the plug-in manager
 * and the output-settings manager. Two tests reach outside the process: one drives Excel through
 * interop, and one shows the licence form on its own single-threaded apartment thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using GALDEVIOInternal;
using GALDEVIOInternal.Objects;
using Xunit;

namespace GALDEVIO.Tests
{
    /// <summary>
    /// GALDEVIOInternal's files, settings, plug-in loading, colour rules, log and licence-key form.
    /// </summary>
    public class InternalTests
    {
        /// <summary>
        /// The GUID makes each name unique, and the suffix keeps the extension the code under test
        /// expects.
        /// </summary>
        static string TempFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "galdevio-" + Guid.NewGuid().ToString("N") + "-" + name);
        }

        [Fact]
        public void CriteriaFileSavesAndOpens()
        {
            // One plug-in criterion with typed inputs and one provider-filter criterion, so both
            // kinds go through the file.
            var slack = new Criteria { Name = "Slack", CriteriaId = "{B4D315F2-E6DC-4427-89CA-2CE8AD47C4C2}", FilterId = "F1", Grading = GradingType.LowerIsBetter, ScoreType = ScoreType.TaskCount };
            slack.CriteriaInputs.Add(new CriteriaInput("Comparison", CriteriaInputType.Operator, CriteriaOperatorType.GreaterThan));
            slack.CriteriaInputs.Add(new CriteriaInput("Days", CriteriaInputType.Integer, 20));
            var filter = new Criteria { Name = "Critical", FilterId = "F2", ScoringSource = ScoringSource.ProjectFile, FilterName = "Critical" };
            string file = TempFile("criteria.spac");

            var manager = new CriteriaFileManager();
            Assert.True(manager.Save(new List<Criteria> { slack, filter }, file));
            var loaded = new List<Criteria>();
            // A second manager reads the file, so nothing held by the first manager can make the
            // test pass.
            Assert.True(new CriteriaFileManager().Open(ref loaded, file));

            Assert.Equal(new[] { "F1", "F2" }, loaded.Select(c => c.FilterId));
            Assert.Equal(GradingType.LowerIsBetter, loaded[0].Grading);
            Assert.Equal(ScoreType.TaskCount, loaded[0].ScoreType);
            // Input values come back with their types, an operator enum and an integer, not as
            // strings.
            Assert.Equal(CriteriaOperatorType.GreaterThan, loaded[0].CriteriaInputs[0].InputValue);
            Assert.Equal(20, loaded[0].CriteriaInputs[1].InputValue);
            Assert.Equal(ScoringSource.ProjectFile, loaded[1].ScoringSource);
            Assert.Equal("Critical", loaded[1].FilterName);
        }

        [Fact]
        public void LegacyCriteriaFileOpens()
        {
            string file = TempFile("legacy.spac");
            // This is an older layout: filters and grading are child elements, and the score type
            // comes from CountOnly.
            File.WriteAllText(file,
                "<Scorecard>" +
                "<Criteria name=\"Counted\" description=\"d\" FilterId=\"L1\" ScoreType=\"x\" CountOnly=\"true\">" +
                "<Filter name=\"Late\"/><AllFilter name=\"All Tasks\"/>" +
                "<Grading type=\"LowerIsBetter\" left=\"2\" middle=\"6\" end=\"9\" CriteriaId=\"{C}\"/></Criteria>" +
                "<Criteria name=\"Ratio\" criteriaId=\"{R}\" ScoreType=\"x\" CountOnly=\"false\"><Grading type=\"HigherIsBetter\" left=\"25\" middle=\"75\"/></Criteria>" +
                "</Scorecard>");
            var loaded = new List<Criteria>();

            Assert.True(new CriteriaFileManager().Open(ref loaded, file));

            Assert.Equal(2, loaded.Count);
            Assert.Equal("Counted", loaded[0].Name);
            Assert.Equal("L1", loaded[0].FilterId);
            // The criterion id comes from the Grading element here, and from a lowercase
            // criteriaId attribute on the second criterion.
            Assert.Equal("{C}", loaded[0].CriteriaId);
            // CountOnly true gives TaskCount and false gives Percentage, while both ScoreType
            // attributes are just x.
            Assert.Equal(ScoreType.TaskCount, loaded[0].ScoreType);
            Assert.Equal("Late", loaded[0].FilterName);
            Assert.Equal("All Tasks", loaded[0].AllFilterName);
            // The left, middle and end attributes are parsed as numbers into the three grading
            // values.
            Assert.Equal(new[] { 2.0, 6.0, 9.0 }, new[] { loaded[0].LeftValue, loaded[0].MiddleValue, loaded[0].EndValue });
            Assert.Equal("{R}", loaded[1].CriteriaId);
            Assert.Equal(ScoreType.Percentage, loaded[1].ScoreType);
            Assert.Equal(GradingType.HigherIsBetter, loaded[1].Grading);

            // A bad grading value fails the open.
            File.WriteAllText(file, "<Scorecard><Criteria name=\"Bad\"><Grading type=\"Ideal\" left=\"2.5\" middle=\"6\"/></Criteria></Scorecard>");
            // A failed open returns false instead of throwing, and the same list is reused.
            Assert.False(new CriteriaFileManager().Open(ref loaded, file));
        }

        [Fact]
        public void OutputSettingsSaveAndLoad()
        {
            string file = TempFile("outputs.xml");
            var settings = new OutputSettings { Name = "Excel", RendererId = "{R}", RendererSettings = new SerializableDictionary<string, string> { { "FileName", "a.xls" } } };

            // The manager is shared, so the settings go to an explicit temp file.
            OutputSettingsManager.Instance.SaveOutputSettings(new List<OutputSettings> { settings }, file);
            List<OutputSettings> loaded = OutputSettingsManager.Instance.LoadOutputSettings(file);

            Assert.Equal("Excel", loaded.Single().Name);
            Assert.Equal("{R}", loaded[0].RendererId);
            Assert.Equal("a.xls", loaded[0].RendererSettings["FileName"]);
            // A file that does not exist loads as an empty list.
            Assert.Empty(OutputSettingsManager.Instance.LoadOutputSettings(TempFile("none.xml")));
        }

        /// <summary>
        /// Rows trace the bands. Lower-is-better with left 3 and middle 5 is green at 3, yellow at
        /// 4 and red at 5, but with two colours 4 is already green. Higher-is-better with 25 and 75
        /// is red at 10 and green at 80, and with two colours 50 is red. Ideal around 50 with
        /// half-width 10 and EndValue 5 is green at 58, yellow at 63 and red at 30.
        /// </summary>
        [Theory]
        [InlineData(GradingType.LowerIsBetter, 3, 3, 5, 3, "Green")]
        [InlineData(GradingType.LowerIsBetter, 3, 3, 5, 4, "Yellow")]
        [InlineData(GradingType.LowerIsBetter, 2, 3, 5, 4, "Green")]
        [InlineData(GradingType.LowerIsBetter, 3, 3, 5, 5, "Red")]
        [InlineData(GradingType.HigherIsBetter, 3, 25, 75, 10, "Red")]
        [InlineData(GradingType.HigherIsBetter, 2, 25, 75, 50, "Red")]
        [InlineData(GradingType.HigherIsBetter, 3, 25, 75, 80, "Green")]
        [InlineData(GradingType.Ideal, 3, 50, 10, 58, "Green")]
        [InlineData(GradingType.Ideal, 3, 50, 10, 63, "Yellow")]
        [InlineData(GradingType.Ideal, 3, 50, 10, 30, "Red")]
        [InlineData(GradingType.BooleanGrade, 3, 0, 1, 0, "Green")]
        [InlineData(GradingType.BooleanGrade, 3, 0, 1, 1, "Red")]
        public void ScoreColourFollowsTheGrading(GradingType grading, int colours, double left, double middle, double percent, string colour)
        {
            var criteria = new Criteria { Grading = grading, ScoreColorCount = colours, LeftValue = left, MiddleValue = middle, EndValue = 5 };

            // The colour is compared by name, so the helper has to return named colours such as
            // Color.Green.
            Assert.Equal(colour, ScoringHelper.GetScoreColor(criteria, new Score { Percent = percent }).Name);
        }

        [Fact]
        public void ScoreColourReadsTheValueOfTheScoreTypeAndGreysUnmetPrerequisites()
        {
            // ScoreType decides which value is graded. TaskCount uses Matched, so 2 falls inside
            // the green bound of 3 even though Percent is 90.
            var criteria = new Criteria { Grading = GradingType.LowerIsBetter, LeftValue = 3, MiddleValue = 5, ScoreType = ScoreType.TaskCount };
            Assert.Equal(Color.Green, ScoringHelper.GetScoreColor(criteria, new Score { Matched = 2, Percent = 90, Raw = 90 }));
            criteria.ScoreType = ScoreType.RawValue;
            // RawValue uses Raw, so 90 is red even though Percent is 1.
            Assert.Equal(Color.Red, ScoringHelper.GetScoreColor(criteria, new Score { Matched = 2, Percent = 1, Raw = 90 }));
            // Unmet prerequisites give grey whatever the other values are.
            Assert.Equal(Color.Gray, ScoringHelper.GetScoreColor(criteria, new Score { PrerequisitesSatisfied = false }));
        }

        [Fact]
        public void PluginLoaderFindsTheEightCriteria()
        {
            // The loader finds eight criteria plug-ins, the same ids the engine theory rows cover.
            Assert.Equal(8, CriteriaPluginManager.Instance.GetCriteriaList().Count);
            Assert.Equal("Slack Tasks", CriteriaPluginManager.Instance.GetCriteriaById("{B4D315F2-E6DC-4427-89CA-2CE8AD47C4C2}").CriteriaName());
        }

        [Fact]
        public void LogWritesLinesAtOrAboveItsLevel()
        {
            string folder = Path.GetTempPath();
            string name = "galdevio-" + Guid.NewGuid().ToString("N") + ".log";
            // Timestamps are turned off so the written text can be compared exactly.
            var log = new SPLog(folder, name, LogType.Info) { addTimestamp = false };

            log.Flush();
            log.WriteLogLine(LogType.Verbose, "hidden");
            log.WriteLogLine(LogType.Info, "info");
            log.WriteLogLine(LogType.Error, "error");
            // Verbose is below the Info threshold and is dropped, and the line sent at Off is
            // dropped as well.
            log.WriteLogLine(LogType.Off, "never");
            log.Close();

            // Each written line ends with CRLF. Close comes first so the file is complete when it
            // is read.
            Assert.Equal("info\r\nerror\r\n", File.ReadAllText(Path.Combine(folder, name)));
        }

        [Fact]
        public void SetComparersHashByIdAlone()
        {
            // The two sets share an Id but differ in name and Singleton flag.
            var sets = new SetBase[] { new ProjectSetItem { Id = "S", Name = "A" }, new ProjectSetItem { Id = "S", Singleton = true } };

            // Both comparers treat the two sets as one, so only Id decides equality.
            Assert.Single(sets.Distinct(new SetComparer()));
            Assert.Single(sets.Cast<ProjectSetItem>().Distinct(new ProjectSetComparer()));
        }

        [Fact]
        public void TaskSheetNamesKeepToExcelsRules()
        {
            var app = new Microsoft.Office.Interop.Excel.Application();
            Microsoft.Office.Interop.Excel.Workbook book = app.Workbooks.Add(Type.Missing);
            string longName = new string('x', 40);

            // Characters Excel refuses in sheet names, here the colon and the brackets, are
            // removed, leaving "Plan Build".
            Assert.Equal("Plan Build", new ReportUtils().CreateExcelTaskWorksheet(app, new List<TaskInformation>(), "Plan: [Build]").Name);
            // The eleventh sheet of one long name takes the two-digit suffix 10.
            for (int i = 0; i < 11; i++)
                new ReportUtils().CreateExcelTaskWorksheet(app, new List<TaskInformation>(), longName);
            // The expected name is 29 characters plus " 1", 31 in all, which is Excel's sheet-name
            // limit.
            Assert.Equal(new string('x', 29) + " 1", ReportUtils.GetUniqueTaskSheetName(book, longName));
        }

        [Fact]
        public void LastVersionAllowedDependsOnTheLicenceDate()
        {
            new ReleaseManager();
            // Licence dates map to three results, depending on which side of the cut-offs they
            // fall: the current release, a fixed intermediate version, or the last free release.
            Assert.Equal(ReleaseManager.CURRENT_RELEASE, ReleaseManager.lastVersionAllowed(new DateTime(2007, 1, 1)));
            Assert.Equal("0.8.1.0", ReleaseManager.lastVersionAllowed(new DateTime(2006, 11, 1)));
            Assert.Equal(ReleaseManager.LAST_FREE_RELEASE, ReleaseManager.lastVersionAllowed(new DateTime(2006, 10, 15)));
        }

        [Fact]
        public void LicenceFormPastesAndTrimsTheKey()
        {
            string key = null;
            // Clipboard access and modal WinForms dialogs need a single-threaded apartment, so the
            // form runs on its own STA thread instead of the test thread.
            var thread = new Thread(() =>
            {
                Clipboard.SetText("  KEY-1234  ");
                using (var form = new EnterLicenseKeyForm())
                {
                    // Clicking the buttons once the form is shown pastes from the clipboard and
                    // confirms, so ShowDialog returns without any user input.
                    form.Shown += (s, e) =>
                    {
                        ((Button)form.Controls.Find("btnPasteKey", true)[0]).PerformClick();
                        ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
                    };
                    if (form.ShowDialog() == DialogResult.OK)
                        key = form.EnteredKey;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join waits for the dialog to close before the key is checked.
            thread.Join();

            // The spaces around the clipboard text are trimmed off.
            Assert.Equal("KEY-1234", key);
        }
    }
}
