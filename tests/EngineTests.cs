/*
 * Exercises task extraction and scoring together by building the inputs that pass between them.
 * Extract wraps the given plan files in one project set and runs TaskAbstracter, which collects a
 * flat task list, the tasks per file and the project information per file. ScoreAll feeds those
 * into a ScoringEngine with a one-item report and a single criterion, and asserts that scoring
 * succeeded. Scores are then read by plan path and the criterion's FilterId. Some tests write
 * small tab-separated plans to the temp folder, and a few change extracted tasks before giving
 * them to a criterion or to TaskDependencyHelper directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using GALDEVIOInternal;
using GALDEVIOInternal.Objects;
using Xunit;

namespace GALDEVIO.Tests
{
    /// <summary>
    /// Extraction and scoring through TaskAbstracter, the Project task driver and provider, and
    /// ScoringEngine, on data/Engine.mpp.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// The sample plan sits next to the test binaries. Its full path is also the key for
        /// per-file results and the prefix of every task's UniqueID.
        /// </summary>
        public static readonly string Plan = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Engine.mpp");

        public class Extraction
        {
            /// <summary>
            /// Kept on the result so a failing test can report the abstracter's ErrorList.
            /// </summary>
            public TaskAbstracter Abstracter = new TaskAbstracter();
            public List<IBelrovelTask> Tasks = new List<IBelrovelTask>();
            public Dictionary<string, List<IBelrovelTask>> TasksByFile = new Dictionary<string, List<IBelrovelTask>>();
            /// <summary>
            /// Keyed by the plan path given in the file set, which is why tests can read
            /// Info[Plan].
            /// </summary>
            public Dictionary<string, ProjectInformation> Info = new Dictionary<string, ProjectInformation>();
            /// <summary>
            /// Holds the return value of ExtractTasks, which is false when a plan could not be
            /// read, as MissingFileEndsWithItsError checks.
            /// </summary>
            public bool Result;
        }

        /// <summary>
        /// Every file set goes into a single project set, so all plans are extracted in one call
        /// into the same lists.
        /// </summary>
        public static Extraction Extract(params ProjectFileSet[] fileSets)
        {
            var extraction = new Extraction();
            var set = new ProjectSetItem { Name = "set" };
            set.ProjectFiles.AddRange(fileSets);
            // The result is stored rather than asserted, so tests with failing input can inspect
            // it.
            extraction.Result = extraction.Abstracter.ExtractTasks(extraction.Tasks, extraction.TasksByFile, extraction.Info, new List<ProjectSetItem> { set });
            return extraction;
        }

        /// <summary>
        /// Scores only the sample plan and returns its score for the criterion, looked up first by
        /// plan path and then by FilterId.
        /// </summary>
        public static Score ScoreOne(Criteria criteria) => ScoreAll(criteria, Plan).Scores[Plan][criteria.FilterId];

        public static ScoringEngine ScoreAll(Criteria criteria, params string[] plans) => ScoreAll(new ScoringEngine(), criteria, plans);

        /// <summary>
        /// Taking the engine as a parameter lets a test run twice on one engine and check what the
        /// second run leaves behind.
        /// </summary>
        public static ScoringEngine ScoreAll(ScoringEngine engine, Criteria criteria, params string[] plans)
        {
            Extraction extraction = Extract(plans.Select(p => new ProjectFileSet { FileName = p }).ToArray());
            var report = new ReportItem();
            // The report asks for the criterion by its FilterId, the same key the results are
            // later read by.
            report.ReportItems.Add(new ReportItemInformation(criteria.FilterId));
            var reportSet = new ReportSetItem();
            reportSet.ReportItems.Add(report);
            // LastError is passed as the assertion message, so a scoring failure shows the
            // engine's own reason.
            Assert.True(engine.PerformScore(new ScoringInputItems
            {
                Tasks = extraction.Tasks,
                ExtractedTasksByProject = extraction.TasksByFile,
                ReportItems = new List<ReportSetItem> { reportSet },
                CriteriaList = new List<Criteria> { criteria },
                ProjectInfo = extraction.Info
            }), engine.LastError);
            return engine;
        }

        [Fact]
        public void ExtractsEveryTaskOnce()
        {
            Extraction extraction = Extract(new ProjectFileSet { FileName = Plan });

            Assert.True(extraction.Result, string.Join("\n", extraction.Abstracter.ErrorList));
            // Seven tasks come out in ID order. Each UniqueID is the plan path, a bar and the task
            // ID, so Test's is "<path>|4".
            Assert.Equal(Enumerable.Range(1, 7).Select(i => Plan + "|" + i), extraction.Tasks.Select(t => t.UniqueID));
            // The plan's day is eight hours, and the duration check below depends on that.
            Assert.Equal(8, extraction.Info[Plan].DayDuration);
            Assert.All(extraction.Tasks, t => Assert.Equal(new DateTime(2026, 4, 1, 17, 0, 0), t.StatusDate));
            // The summary's outline children are the very tasks extracted, not second conversions.
            IBelrovelTask summary = extraction.Tasks[0];
            Assert.True(summary.Summary);
            Assert.Equal(extraction.Tasks.Skip(1), summary.OutlineChildren);
            // Index 3 is the fourth task, ID 4.
            IBelrovelTask test = extraction.Tasks[3];
            Assert.Equal("Test", test.Name);
            // Duration is counted in minutes: 25 days of 8 hours of 60 minutes gives 12000.
            Assert.Equal(25 * 8 * 60, test.Duration);
            Assert.Equal(30, test.PercentComplete);
            Assert.Equal(ConstraintType.SNLT, test.ConstraintType);
            Assert.Equal(new DateTime(2026, 3, 20, 8, 0, 0), test.ActualStart);
            // A task that is not finished has no actual finish, and this shows up as
            // DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, test.ActualFinish);
        }

        [Fact]
        public void ExtractsTheHyperlinkAddress()
        {
            // A unique temp name keeps runs apart. The plan is plain tab-separated text with a
            // header row, and the provider reads it even though it has the .mpp extension.
            string plan = Path.Combine(Path.GetTempPath(), "galdevio-" + Guid.NewGuid().ToString("N") + ".mpp");
            File.WriteAllText(plan, "ID\tName\tHyperlink\tHyperlinkAddress\n1\tSpec\tSpec page\thttp://example.com/spec\n");

            Extraction extraction = Extract(new ProjectFileSet { FileName = plan });

            // The task takes the address column, not the display text "Spec page".
            Assert.Equal("http://example.com/spec", extraction.Tasks.Single().HyperlinkAddress);
        }

        [Fact]
        public void PrefiltersLimitTheTasks()
        {
            // A quick filter compares one field with a value. Here Text1 equal to B keeps three
            // tasks, including Review, which the named filter below leaves out.
            Extraction quick = Extract(new ProjectFileSet { FileName = Plan, UsingPrefilter = true, UseQuickFilter = true, QuickFilterName = "Text1", OperatorType = "=", QuickFilterValue = "B" });
            Assert.Equal(new[] { "Build", "Test", "Review" }, quick.Tasks.Select(t => t.Name));

            // A named filter is applied by the provider and keeps four tasks. The summary task is
            // in neither result.
            Extraction named = Extract(new ProjectFileSet { FileName = Plan, UsingPrefilter = true, CustomFilterName = "Critical Tasks" });
            Assert.Equal(new[] { "Spec", "Build", "Test", "Done" }, named.Tasks.Select(t => t.Name));
        }

        [Fact]
        public void MissingFileEndsWithItsError()
        {
            // This file does not exist in the data folder.
            Extraction extraction = Extract(new ProjectFileSet { FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Missing.mpp") });

            Assert.False(extraction.Result);
            // The error names the file, so it is clear which plan of a set failed.
            Assert.Contains(extraction.Abstracter.ErrorList, e => e.Contains("Missing.mpp"));
            Assert.Empty(extraction.Tasks);
        }

        /// <summary>
        /// Each row gives a plug-in id, the expected matched and total counts, and the percentage,
        /// which is matched over total times 100. For example, 3 of 4 gives 75, and 2 of 6 gives
        /// 100/3.
        /// </summary>
        [Theory]
        [InlineData("{412F29BA-5A84-48e0-8717-0EBD2BECE04F}", 1, 5, 20)]       // actual finish before start, of effort tasks
        [InlineData("{524E04BA-9243-44de-9C6E-692998D91DA5}", 3, 4, 75)]       // incomplete critical, of incomplete
        [InlineData("{8D2852AE-4DC5-45e5-BE00-305AA31D00D9}", 1, 4, 25)]       // missing successors, of unfinished
        [InlineData("{B4D315F2-E6DC-4427-89CA-2CE8AD47C4C2}", 2, 4, 50)]       // slack under 20 days, of incomplete
        [InlineData("{8B0874BA-4695-4815-867D-43648423BEE7}", 1, 7, 100.0 / 7)] // milestones, of all tasks
        [InlineData("{42F6FE7C-37DA-484f-BAC5-705192CB8B21}", 2, 5, 40)]       // under 5 days, of effort tasks
        [InlineData("{5C42D6CE-7539-42c1-BE17-E34C45497130}", 1, 5, 20)]       // over 20 days, of effort tasks
        [InlineData("{8368B679-A677-4251-BE49-49FFA82D3342}", 2, 6, 100.0 / 3)] // predecessors complete, not started
        public void EachPluginScoresByItsRule(string pluginId, int matched, int total, double score)
        {
            // A criterion saved with the plug-in's default inputs; the shared plug-in keeps the
            // inputs of the last criterion scored.
            var criteria = new Criteria { CriteriaId = pluginId, Name = pluginId };
            // A new instance is made from the registered plug-in's type, so its inputs are the
            // defaults and not whatever an earlier test left on the shared instance.
            var plugin = (ISPACriteria)Activator.CreateInstance(CriteriaPluginManager.Instance.GetCriteriaById(pluginId).GetType());
            if (plugin.HasInputs())
                criteria.CriteriaInputs = plugin.GetInputs();
            Score result = ScoreOne(criteria);

            Assert.Equal(matched, result.Matched);
            Assert.Equal(total, result.Total);
            // Compared to three decimal places, because fractions such as 100/7 are not exact.
            Assert.Equal(score, result.Percent, 3);
            // The list of matched tasks must have as many entries as the count.
            Assert.Equal(matched, result.MatchedTasks.Count);
        }

        [Fact]
        public void FilterCriterionIsCountedThroughTheProvider()
        {
            // A criterion whose source is ProjectFile is counted with the provider's named filter
            // instead of a plug-in. With no AllFilterName, the total is every task.
            var criteria = new Criteria { Name = "Critical", ScoringSource = ScoringSource.ProjectFile, FilterName = "Critical Tasks" };
            Score all = ScoreOne(criteria);
            Assert.Equal(4, all.Matched);
            Assert.Equal(7, all.Total);

            // Setting AllFilterName narrows the total to that filter's tasks: 4 critical tasks out
            // of 5 incomplete ones gives 80.
            criteria.AllFilterName = "Incomplete Tasks";
            Score incomplete = ScoreOne(criteria);
            Assert.Equal(4, incomplete.Matched);
            Assert.Equal(5, incomplete.Total);
            Assert.Equal(80, incomplete.Percent);
        }

        [Fact]
        public void FilterCriterionScoresEachPlanOnItsOwn()
        {
            string kit = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Kit.mpp");
            var criteria = new Criteria { Name = "Critical", ScoringSource = ScoringSource.ProjectFile, FilterName = "Critical Tasks" };

            // Both plans are extracted together and scored in one run.
            ScoringEngine engine = ScoreAll(criteria, Plan, kit);

            Score plan = engine.Scores[Plan][criteria.FilterId], kitScore = engine.Scores[kit][criteria.FilterId];
            // Matched and Total are floats, hence the float literals: 4 of 7 in the sample plan
            // and 1 of 3 in the kit.
            Assert.Equal(new[] { 4f, 7f, 1f, 3f }, new[] { plan.Matched, plan.Total, kitScore.Matched, kitScore.Total });
            // Matched ids follow task order, and the names on the next line follow the same ids.
            Assert.Equal(new[] { 2, 3, 4, 7 }.Select(i => Plan + "|" + i), plan.MatchedIds);
            Assert.Equal(new[] { "Spec", "Build", "Test", "Done" }, plan.MatchedTasks.Select(t => t.TaskName));
            Assert.Equal(new[] { kit + "|2" }, kitScore.MatchedIds);
            // The score records the criterion by its FilterId.
            Assert.Equal(criteria.FilterId, kitScore.CriteriaId);

            // A second run on the same engine holds only its own scores.
            ScoreAll(engine, criteria, Plan, kit);
            // After the second run, ScoresByProject holds one entry per plan. A count of two would
            // mean the first run's scores were kept as well.
            Assert.Equal(new[] { 1, 1 }, engine.ScoresByProject.Values.Select(l => l.Count));
        }

        [Fact]
        public void SavedInputsAreUsed()
        {
            // These saved inputs replace the plug-in's defaults: slack greater than 20 days,
            // instead of the under-20-days default used in EachPluginScoresByItsRule.
            var criteria = new Criteria { CriteriaId = "{B4D315F2-E6DC-4427-89CA-2CE8AD47C4C2}", Name = "Slack" };
            criteria.CriteriaInputs.Add(new CriteriaInput("Comparison", CriteriaInputType.Operator, CriteriaOperatorType.GreaterThan));
            criteria.CriteriaInputs.Add(new CriteriaInput("Days", CriteriaInputType.Integer, 20));
            criteria.CriteriaInputs.Add(new CriteriaInput("Actual Finish = NA", CriteriaInputType.Boolean, false));

            Score score = ScoreOne(criteria);

            Assert.Equal(1, score.Matched);
            // Only task 6 passes with these inputs.
            Assert.Equal(new[] { Plan + "|6" }, score.MatchedIds);
        }

        [Fact]
        public void CriteriaMatchOnlyTasksOfTheirTotal()
        {
            // Dig is finished and has no successor; Pour is unfinished, has no successor and is
            // given a fractional slack.
            string plan = Path.Combine(Path.GetTempPath(), "Finished.mpp");
            // Dig is complete and has actual dates. Pour uses NA for dates that are not set.
            File.WriteAllText(plan, "ID\tName\tDuration\tActualStart\tActualFinish\tPercentComplete\n" +
                "1\tDig\t2d\t2026-03-02 08:00\t2026-03-03 17:00\t100\n2\tPour\t3d\tNA\tNA\t0\n");
            Extraction extraction = Extract(new ProjectFileSet { FileName = plan });
            // The cast to BelrovelTaskBase is what lets the test set TotalSlack.
            var pour = (BelrovelTaskBase)extraction.Tasks.First(t => t.ID == "2");
            pour.TotalSlack = 480.5;

            foreach (ISPACriteria criterion in new ISPACriteria[] { new GALDEVIOCriteria.MissingSuccessors(), new GALDEVIOCriteria.SlackTasks() })
            {
                // Both plug-ins leave the finished Dig out of the total, so marking only Pour
                // gives 1 of 1, a score of 100.
                Assert.True(criterion.PerformCalculation(extraction.Tasks, extraction.Info.Values.First()));
                Assert.Equal(new[] { pour.UniqueID }, criterion.GetMarkedTasks());
                Assert.Equal(100, criterion.GetScore());
            }

            var state = new GALDEVIOCriteria.TaskStartFinishedState();
            // With its first input set to true, the state check counts one of the two tasks, a
            // score of 50. The overload used here takes no project information.
            state.GetInputs()[0].InputValue = true;
            state.PerformCalculation(extraction.Tasks);
            Assert.Equal(50, state.GetScore());
        }

        [Fact]
        public void SuccessorInANamedPlanKeepsItsLinkTypeAndLag()
        {
            List<IBelrovelTask> tasks = Extract(new ProjectFileSet { FileName = Plan }).Tasks;
            var spec = (BelrovelTaskBase)tasks.First(t => t.ID == "2");
            IBelrovelTask build = tasks.First(t => t.ID == "3");
            // The successor text puts a plan path before the task number, link type and lag. The
            // folder differs from the sample plan's, yet it still resolves to task 3 of the loaded
            // plan.
            spec.Successors = @"C:\plans\Engine.mpp\3FS+2 days";

            var helper = new TaskDependencyHelper(tasks, 480);

            // Successors maps a task's UniqueID to the UniqueIDs of the tasks it leads to.
            Assert.Equal(new[] { build.UniqueID }, helper.Successors[spec.UniqueID]);
            Assert.Equal(TaskRelationship.FinishToStart, helper.getTaskRelationship(spec.UniqueID, build.UniqueID));
        }
    }
}
