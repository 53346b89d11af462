/*
 * Tests the four tools on the plans in data/tools: the DCMA assessment, the schedule comparison,
 * the critical path search and ToolUtils' link tables. DCMATool is built by the Dcma helper, which
 * writes its settings and log into one shared temp folder and can be given a plan that is already
 * open. The other tools read the plan through a Project application started by pculib.PCUtil;
 * ProjectUtils.TryOpenFile opens the plan first and returns an empty string on success.
 * CriticalPath and ToolUtils then work on the active project, so a plan must be opened before they
 * are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALDEVIO.Tools;
using GALDEVIO.Tools.criticalpath;
using GALDEVIO.Tools.dcma;
using GALDEVIO.Tools.filecompare;
using GALDEVIOCommon;
using GALDEVIOInternal;
using Microsoft.Office.Interop.MSProject;
using Xunit;

namespace GALDEVIO.Tests
{
    /// <summary>
    /// The computations of the four tools (GALDEVIO.Tools) on the plans in data/tools.
    /// </summary>
    public class ToolsTests
    {
        static string Plan(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "tools", name);
        /// <summary>
        /// Created once when the class is first used; CreateDirectory returns the folder, which
        /// serves both as the application folder and as the log folder.
        /// </summary>
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "galdevio-tools-tests")).FullName;

        /// <summary>
        /// By default no task is treated as level of effort and there is no planning period. The
        /// field argument fills both LOEFieldName and LOEFilterName, so one parameter covers the
        /// flag, text and filter cases.
        /// </summary>
        static DCMATool Dcma(string plan, MappingRelationship loe = MappingRelationship.NotMapped, string field = null, string value = null,
            DetailPlanningPeriod period = DetailPlanningPeriod.NoPlanningPeriod, DateTime end = default(DateTime), Project open = null)
        {
            return new DCMATool(open, new DCMASettings
            {
                ApplicationFolder = Folder, ProjectFileName = Plan(plan), LOEMappingRelationship = loe, LOEFieldName = field,
                LOEFilterName = field, LOEFieldValue = value, PlanningPeriod = period, DetailPeriodEndDate = end
            }, new SPLog(Folder, "dcma14pt.log", LogType.Info), null);
        }

        /// <summary>
        /// Sorted so the assertions do not depend on dictionary order.
        /// </summary>
        static int[] Uids(Dictionary<int, Task> tasks) => tasks.Keys.OrderBy(k => k).ToArray();

        [Fact]
        public void DcmaScoresEachMetric()
        {
            DCMATool tool = Dcma("dcma.mpp");

            // calculate must run before any count, list or score is read.
            Assert.True(tool.calculate());
            // The 8 tasks split into 2 complete and 6 incomplete.
            Assert.Equal(new[] { 8, 2, 6, 3 }, new[] { tool.numTotalTasks(), tool.numCompleteTasks(), tool.numIncompleteTasks(), tool.numBaselineTasks() });
            Assert.Equal(new[] { 10 }, Uids(tool.MissingLogicTasks));
            Assert.Equal(new[] { 6 }, Uids(tool.HaveLeadTasks));
            Assert.Equal(new[] { 5 }, Uids(tool.HaveLagTasks));
            Assert.Equal(new[] { 7, 1, 1 }, new[] { tool.numTotalLinks(), tool.numTotalLeads(), tool.numTotalLags() });
            // The counts by link type add up to the 7 links above.
            Assert.Equal(new[] { 6, 1, 0, 0 }, new[] { "FS", "SS", "FF", "SF" }.Select(tool.getLinksByType));
            Assert.Equal(new[] { 6 }, Uids(tool.RelTypeTasks));
            Assert.Equal(new[] { 6 }, Uids(tool.HardConstraintTasks));
            Assert.Equal(1, tool.getCountByConstraint("MSO"));
            Assert.Equal(new[] { 7 }, Uids(tool.HighFloatTasks));
            Assert.Equal(new[] { 5 }, Uids(tool.NegativeFloatTasks));
            Assert.Equal(new[] { 7 }, Uids(tool.HighDurationTasks));
            Assert.Equal(new[] { 8 }, Uids(tool.InvalidForecastDatesTasks));
            Assert.Equal(new[] { 9 }, Uids(tool.InvalidActualDatesTasks));
            Assert.Equal(new[] { 7 }, Uids(tool.NoAssignedResourcesTasks));
            Assert.Equal(new[] { 4, 5 }, Uids(tool.MissedTasks));
            Assert.Equal(new[] { 5 }, Uids(tool.TraditionalBEITasks));
            Assert.Equal(new[] { 5, 8 }, Uids(tool.RevisedBEITasks));
            // The last argument is the number of decimal places compared, so 100/6 matches to
            // three places.
            Assert.Equal(100f / 6, tool.MissingLogicScore, 3);
            Assert.Equal(100f / 12, tool.InvalidForecastDatesScore, 3);
            Assert.Equal(2f / 3, tool.TraditionalBEIScore, 3);
            Assert.Equal(0.5f, tool.RevisedBEIScore, 3);
            // one task has no baseline finish
            Assert.Single(tool.Messages);

            // CPLI: the temporary task starts at the status date (Wed 2026-04-01 17:00); the latest
            // critical early finish is Finish (2026-04-24 08:00), 16 working days later, so the task
            // lasts 16 days = 7680 minutes. Its total slack at one day long is the 59 working days up to
            // the project's finish (Docs, 60 days from 2026-04-02), so it starts at 60 days and is
            // shortened a day at a time. The smallest critical float is -240 minutes:
            // CPLI = (7680 - 240) / 7680 = 0.96875. The task is gone afterwards.
            Assert.Equal(new[] { 7680, -240 }, new[] { tool.CpliLength, tool.CpliFloat });
            // 7440 / 7680 is exactly 0.96875; four places are compared.
            Assert.Equal(0.96875f, tool.CpliScore, 4);
            Assert.Equal(11, tool.LatestFinishTask.UniqueID);
            // A new PCUtil launch reaches the same Project application, so the plan's task count
            // after the run can be checked.
            Project project = new pculib.PCUtil().LaunchProject().ActiveProject;
            Assert.Equal(11, project.Tasks.Count);
            Assert.DoesNotContain(project.Tasks, t => t.Name == "GALDEVIO DUMMY TASK");
        }

        /// <summary>
        /// Three ways to mark level-of-effort tasks, the filter case also with a plan already open.
        /// Each leaves 7 of the 8 tasks and no task without logic.
        /// </summary>
        [Theory]
        [InlineData(MappingRelationship.FlagFieldTrue, "Flag1", null, false)]
        [InlineData(MappingRelationship.TextFieldTrue, "Text1", "LOE", false)]
        [InlineData(MappingRelationship.TaskInFilter, "Tools LOE", null, false)]
        [InlineData(MappingRelationship.TaskInFilter, "Tools LOE", null, true)]
        public void DcmaLeavesOutLoeTasks(MappingRelationship loe, string field, string value, bool givenOpenPlan)
        {
            Project open = null;
            if (givenOpenPlan)
            {
                Application app = new pculib.PCUtil().LaunchProject();
                // An empty string means the plan opened.
                Assert.Equal("", ProjectUtils.TryOpenFile(app, Plan("dcma.mpp"), false));
                open = app.ActiveProject;
            }
            DCMATool tool = Dcma("dcma.mpp", loe, field, value, open: open);

            Assert.True(tool.calculate());
            Assert.Equal(7, tool.numTotalTasks());
            Assert.Empty(tool.MissingLogicTasks);
        }

        [Fact]
        public void DcmaHighDurationOnlyInPlanningPeriodAndNeedsStatusDate()
        {
            // With the detail period ending on 2026-04-01, the long task falls outside it and is
            // not counted as high duration.
            DCMATool tool = Dcma("dcma.mpp", period: DetailPlanningPeriod.CustomDateRange, end: new DateTime(2026, 4, 1));
            Assert.True(tool.calculate());
            Assert.Empty(tool.HighDurationTasks);

            tool = Dcma("longest.mpp");
            // longest.mpp has no status date, so calculate returns false with that as its only
            // message.
            Assert.False(tool.calculate());
            Assert.Contains("does not have a status date", tool.Messages.Single());
        }

        [Fact]
        public void ScheduleCompareFindsEachChange()
        {
            // Both plans match tasks by ID; the date is the run time. The keys are objects, hence
            // the object arrays below.
            var tool = new ScheduleCompareTool(Plan("compare1.mpp"), Plan("compare2.mpp"), DateTime.Now, CriteriaFieldType.ID, CriteriaFieldType.ID, null);

            tool.Calculate();

            // Task 6 exists only in the second plan and task 5 only in the first.
            Assert.Equal(new object[] { 6 }, tool.AddedTasks.Keys);
            Assert.Equal(new object[] { 5 }, tool.RemovedTasks.Keys);
            Assert.Equal(new object[] { 2 }, tool.DidNotStartKeys);
            Assert.Equal(new object[] { 2 }, tool.DidNotFinishKeys);
            Assert.Equal(new object[] { 3 }, tool.ShouldNotHaveStartedKeys);
            Assert.Equal(new object[] { 3 }, tool.ShouldNotHaveFinishedKeys);
            Assert.Equal(new object[] { 3 }, tool.StartChangedKeys);
            Assert.Equal(new object[] { 3, 4 }, tool.FinishChangedKeys);
            Assert.Equal(new object[] { 4 }, tool.DurationChangedKeys);
        }

        /// <summary>
        /// Also called just for its side effect of making longest.mpp the active project.
        /// </summary>
        static CriticalPath OpenLongest()
        {
            Application app = new pculib.PCUtil().LaunchProject();
            Assert.Equal("", ProjectUtils.TryOpenFile(app, Plan("longest.mpp"), false));
            return new CriticalPath(app.ActiveProject, Folder, null);
        }

        [Fact]
        public void CriticalPathToProjectEnd()
        {
            CriticalPath cp = OpenLongest();

            // D follows C start to start plus a day and E finish to finish plus five days, which
            // is longer than through B; the 10-day summary task is not a path.
            Assert.Equal(1, cp.calculatePath(new DateTime(2026, 3, 2, 8, 0, 0), new DateTime(2026, 3, 16, 8, 0, 0)));
            Assert.Equal(1, cp.TotalPaths);
            Assert.Equal(new[] { "A", "C", "D", "E", "F" }, cp.taskListFromPath(cp.CriticalPaths[0]).Select(t => t.Name));
            Assert.Equal(10f, cp.LongestPathLengthInDays, 3);
        }

        [Fact]
        public void CriticalPathStopsAtTheEndDateOrTask()
        {
            CriticalPath cp = OpenLongest();
            DateTime start = new DateTime(2026, 3, 2, 8, 0, 0);

            // B and D both finish five days in and end the paths that stop before E.
            Assert.Equal(2, cp.calculatePath(start, new DateTime(2026, 3, 9, 8, 0, 0)));
            // Paths are lists of task IDs, joined here and sorted for a stable comparison. Since
            // Tasks[5] is D, "2/4/5" is A, C, D.
            Assert.Equal(new[] { "2/3", "2/4/5" }, cp.CriticalPaths.Select(p => string.Join("/", p)).OrderBy(p => p));
            Assert.Equal(2, cp.TotalPaths);
            Assert.Equal(5f, cp.LongestPathLengthInDays, 3);

            Task d = new pculib.PCUtil().LaunchProject().ActiveProject.Tasks[5];
            // The overload with an end task keeps only the paths that finish at D.
            Assert.Equal(1, cp.calculatePath(start, d));
            Assert.Equal(new[] { "2/4/5" }, cp.CriticalPaths.Select(p => string.Join("/", p)));
        }

        [Fact]
        public void ToolUtilsTablesKeepLinkTypesAndLags()
        {
            OpenLongest();
            // Reads the active project; buildData must run before the successor and predecessor
            // tables are built.
            var utils = new ToolUtils(false, Folder);
            utils.buildData();

            Dictionary<string, List<string>> successors = utils.buildSuccessors();
            Dictionary<string, List<string>> predecessors = utils.buildPredecessors();

            Assert.Equal(7, utils.TotalNodes);
            Assert.Empty(successors["1"]);
            Assert.Equal(new[] { "6", "7" }, successors["3"]);
            Assert.Equal(new[] { "3", "6" }, predecessors["7"].OrderBy(p => p));
            Assert.Equal(new[] { "FS", "SS", "FF", "FS" }, new[] { utils.linkType("2", "3"), utils.linkType("4", "5"), utils.linkType("5", "6"), utils.linkType("3", "7") });
            // Lags are in minutes at 480 a day: 480 is one day, 2400 five days, and -240 a
            // half-day lead.
            Assert.Equal(new[] { 0, 480, 2400, -240 }, new[] { utils.linkLag("2", "3"), utils.linkLag("4", "5"), utils.linkLag("5", "6"), utils.linkLag("3", "7") });

            // a lag in percent of the predecessor's duration has no space before its unit
            string plan = Path.Combine(Folder, "percent.mpp");
            // A tab-separated task list saved as .mpp, which Project opens; 1FS+50% is a lag of
            // half the predecessor's duration.
            File.WriteAllText(plan, "ID\tName\tDuration\tPredecessors\n1\tA\t2d\n2\tB\t2d\t1FS+50%\n");
            Assert.Equal("", ProjectUtils.TryOpenFile(new pculib.PCUtil().LaunchProject(), plan, false));
            utils = new ToolUtils(false, Folder);
            utils.buildData();
            // The percent lag must not stop the link from being read, with its type kept as FS.
            Assert.Equal(new[] { "2" }, utils.buildSuccessors()["1"]);
            Assert.Equal("FS", utils.linkType("1", "2"));
        }
    }
}
