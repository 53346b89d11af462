/*
 * Runs the program's commands in-process through Program.Run with a StringWriter in place of the
 * console, then checks exit codes and printed text. Tests that use the relative examples paths
 * first set the current directory to the test assembly's folder. Others check where the tool help
 * pages are found, how the scorecard link selects the matched tasks in an open plan, and the
 * license form, driven from its own STA thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using GALDEVIOInternal;
using Xunit;

namespace GALDEVIO.Tests
{
    /// <summary>
    /// The start's commands, run in-process as GALDEVIO.exe runs them.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Returns the exit code and passes the printed text back through the out parameter.
        /// </summary>
        static int Run(out string text, params string[] args)
        {
            var output = new StringWriter();
            int code = Program.Run(args, output);
            text = output.ToString();
            return code;
        }

        [Fact]
        public void AnalyzePrintsTheScoresOfTheExample()
        {
            // The example paths are relative, so they are resolved against the current directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            Assert.Equal(0, Run(out string text, "analyze", "examples/analysis.xml", "examples/criteria.spac"));

            Assert.Contains("8 tasks extracted from examples/Bridge.mpp", text);
            Assert.Contains("Actual Finish Before Actual Start | examples/Bridge.mpp: matched 1, total 6, score 1.0", text);
            Assert.Contains("Incomplete Critical Tasks | examples/Bridge.mpp: matched 4, total 5, score 80.0", text);
            Assert.Contains("Slack Tasks | examples/Bridge.mpp: matched 1, total 5, score 20.0", text);
            Assert.Contains("Critical Tasks | examples/Bridge.mpp: matched 6, total 6, score 100.0", text);
            // Splitting on '\n' alone still counts every line, since any '\r' stays at the line's
            // end. Nine matched lines in all, one per criterion.
            Assert.Equal(9, text.Split('\n').Count(l => l.Contains(" | examples/Bridge.mpp: matched")));
            // The reports: Hard Constraints with its built-in renderer, Simple List to the Excel
            // renderer, a WPF plug-in that Mono cannot load.
            Assert.Contains("Report: Hard Constraints Report\nOutput: Bridge -> internal", text.Replace("\r", ""));
            // A renderer that cannot be loaded is reported under its report and does not fail the
            // run.
            Assert.Contains("Report: Simple List\nRenderer Excel ({50B01824-30A3-453c-8E3B-B6A9690840F9}) cannot be loaded here", text.Replace("\r", ""));
        }

        [Theory]
        [InlineData("missing.xml", "examples/criteria.spac", "Cannot read the analysis file missing.xml")]
        [InlineData("examples/analysis.xml", "missing.spac", "Cannot open the criteria file missing.spac")]
        public void AnalyzeNamesTheFileItCannotRead(string analysisFile, string criteriaFile, string message)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // Exit code 1, and the message naming the file is the only output.
            Assert.Equal(1, Run(out string text, "analyze", analysisFile, criteriaFile));
            Assert.Equal(message, text.Trim());
        }

        [Fact]
        public void ToolWithAPlanThatCannotBeOpenedOpensNoWindow()
        {
            // The missing plan is reported before any tool window opens.
            Assert.Equal(1, Run(out string text, "dcma", "missing.mpp"));
            Assert.StartsWith("Error: The file \"missing.mpp\" was not found.", text);
        }

        [Fact]
        public void OutputNeedsATargetOfThatName()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // "Word" is looked up as a target output name among the reports in the analysis file.
            Assert.Equal(1, Run(out string text, "output", "examples/analysis.xml", "Word"));
            Assert.Equal("No report has a target output named Word", text.Trim());
        }

        [Fact]
        public void ToolHelpPagesLieWhereTheToolsLook()
        {
            // The pages are written with backslashes; replacing them with the platform separator
            // lets File.Exists work outside Windows too.
            foreach (string page in new[] { @"help\tools\dcma14ptassessment\default.htm", @"help\tools\longestpath\default.htm",
                @"help\tools\dependency\default.htm", @"help\tools\scheduleCompare\default.htm" })
                Assert.True(File.Exists(Win32Helper.GetLocalPath(page).Replace('\\', Path.DirectorySeparatorChar)), page);
        }

        [Fact]
        public void ScorecardLinkShowsTheScoresTasksInTheirPlan()
        {
            string kit = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Kit.mpp");
            var criteria = new Criteria { Name = "Critical", ScoringSource = ScoringSource.ProjectFile, FilterName = "Critical Tasks" };
            // Scores the criterion over two plans and keeps only the score for EngineTests.Plan.
            var score = EngineTests.ScoreAll(criteria, EngineTests.Plan, kit).Scores[EngineTests.Plan][criteria.FilterId];
            var output = new StringWriter();

            // On success nothing is printed; the check comes from Project's selection below.
            Program.ShowRequestedTasks(new RendererEventArgs { Score = score, Criteria = criteria }, output);

            var app = new pculib.PCUtil().LaunchProject();
            Assert.Equal(EngineTests.Plan, app.ActiveProject.FullName);
            app.SelectAll();
            // After SelectAll, the IDs left by the filter are the tasks the score matched.
            Assert.Equal(new[] { 2, 3, 4, 7 }, ProjectUtils.GetCurrentlyFilteredIDs());
            Assert.Equal("", output.ToString());

            // A plan that is not open: the provider's error is printed.
            score.MatchedIds = new List<string> { "Closed.mpp|2" };
            Program.ShowRequestedTasks(new RendererEventArgs { Score = score, Criteria = criteria }, output);
            Assert.Equal("Cannot show the tasks of Critical: There is no window named \"Closed.mpp\".", output.ToString().Trim());
        }

        [Fact]
        public void CriteriaListsTheEightPlugins()
        {
            Assert.Equal(0, Run(out string text, "criteria"));

            // One line per plug-in holds " version ", so eight lines means eight plug-ins.
            Assert.Equal(8, text.Split('\n').Count(l => l.Contains(" version ")));
            Assert.Contains("Slack Tasks {B4D315F2-E6DC-4427-89CA-2CE8AD47C4C2} version 1.0", text);
            Assert.Contains("input Days (Integer) = 20", text);
        }

        [Fact]
        public void LicenseReturnsTheKeyTypedIntoTheForm()
        {
            // Captured by the lambda and read only after Join, when the thread has finished.
            int code = -1;
            string text = null;
            var thread = new Thread(() =>
            {
                // The form shows on this thread, so the Idle handler must be attached here, before
                // Run, and removed afterwards so other tests are not affected.
                Application.Idle += TypeKey;
                code = Run(out text, "license");
                Application.Idle -= TypeKey;
            });
            // WinForms dialogs need a single-threaded apartment, which the test runner's thread
            // may not have.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            Assert.Equal(0, code);
            Assert.Equal("Key entered: ABC-123", text.Trim());
        }

        static void TypeKey(object sender, EventArgs e)
        {
            // Idle fires many times; until the form exists and is visible the handler does
            // nothing.
            EnterLicenseKeyForm form = Application.OpenForms.OfType<EnterLicenseKeyForm>().FirstOrDefault();
            if (form != null && form.Visible)
            {
                // The key is padded with spaces and the expected output has one space before it,
                // so the typed key is trimmed. Find searches child controls, and [0] throws if a
                // control is missing.
                form.Controls.Find("textBox1", true)[0].Text = " ABC-123 ";
                ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
            }
        }

        /// <summary>
        /// An empty InlineData gives an empty args array, which tests the call with no command at
        /// all.
        /// </summary>
        [Theory]
        [InlineData()]
        [InlineData("analyze", "only-one-file")]
        [InlineData("unknown")]
        public void BadArgumentsGiveTheUsage(params string[] args)
        {
            Assert.NotEqual(0, Run(out string text, args));
            Assert.StartsWith("Usage: GALDEVIO", text);
        }
    }
}
