/*
 * The start: runs an analysis over analysis sets and a criteria file, lists the criteria
 * plug-ins, and shows the licence-key form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using GALDEVIOInternal;
using GALDEVIOInternal.Objects;
using PluginManager;

namespace GALDEVIO
{
    public class Program
    {
        public const string Usage =
            "Usage: GALDEVIO analyze <analysis-sets.xml> <criteria.spac>\n" +
            "       GALDEVIO criteria\n" +
            "       GALDEVIO license\n" +
            "       GALDEVIO dcma | longestpath | circular | compare";

        [STAThread]
        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        public static int Run(string[] args, TextWriter output)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "analyze":
                    if (args.Length == 3)
                        return Analyze(args[1], args[2], output);
                    break;
                case "criteria":
                    return ListCriteria(output);
                case "license":
                    return License(output);
                case "dcma":
                case "longestpath":
                case "circular":
                case "compare":
                    try
                    {
                        ShowTool(args[0]);
                        return 0;
                    }
                    catch (Exception)
                    {
                        // Mono has no WPF: the tool window's types cannot be loaded.
                        output.WriteLine("WPF is not available here");
                        return 1;
                    }
            }
            output.WriteLine(Usage);
            return 2;
        }

        /// <summary>
        /// Extracts and scores the tasks of each analysis set, then runs its reports and renders
        /// their outputs.
        /// </summary>
        public static int Analyze(string analysisFile, string criteriaFile, TextWriter output)
        {
            AnalysisSetItems analysis;
            if (!File.Exists(analysisFile))
            {
                output.WriteLine("Cannot read the analysis file " + analysisFile);
                return 1;
            }
            using (StreamReader reader = new StreamReader(analysisFile))
            {
                analysis = (AnalysisSetItems)new XmlSerializer(typeof(AnalysisSetItems)).Deserialize(reader);
            }
            List<Criteria> criteriaList = new List<Criteria>();
            if (!File.Exists(criteriaFile) || !new CriteriaFileManager().Open(ref criteriaList, criteriaFile))
            {
                output.WriteLine("Cannot open the criteria file " + criteriaFile);
                return 1;
            }

            int result = 0;
            foreach (AnalysisSetItem analysisSet in analysis.AnalysisSets)
            {
                output.WriteLine("Analysis set: " + analysisSet.AnalysisSetName);
                List<IBelrovelTask> tasks = new List<IBelrovelTask>();
                Dictionary<string, List<IBelrovelTask>> tasksByFile = new Dictionary<string, List<IBelrovelTask>>();
                Dictionary<string, ProjectInformation> projectInfo = new Dictionary<string, ProjectInformation>();
                TaskAbstracter abstracter = new TaskAbstracter();
                bool extracted = abstracter.ExtractTasks(tasks, tasksByFile, projectInfo, analysisSet.ProjectSets);
                abstracter.ErrorList.ForEach(e => output.WriteLine("Error: " + e));
                abstracter.WarningList.ForEach(w => output.WriteLine("Warning: " + w));
                if (!extracted)
                {
                    result = 1;
                    continue;
                }
                output.WriteLine(tasks.Count + " tasks extracted from " + string.Join(", ", tasksByFile.Keys));

                ScoringEngine engine = new ScoringEngine();
                if (!engine.PerformScore(new ScoringInputItems
                {
                    Tasks = tasks,
                    ExtractedTasksByProject = tasksByFile,
                    ReportItems = analysisSet.ReportItems,
                    CriteriaList = criteriaList,
                    ProjectInfo = projectInfo
                }))
                {
                    output.WriteLine("Scoring failed: " + engine.LastError);
                    result = 1;
                    continue;
                }
                foreach (Criteria criteria in criteriaList)
                {
                    foreach (string project in engine.Scores.Keys.Where(p => engine.Scores[p].ContainsKey(criteria.FilterId)))
                    {
                        Score score = engine.Scores[project][criteria.FilterId];
                        output.WriteLine(string.Format("{0} | {1}: matched {2}, total {3}, score {4:F1}{5}", criteria.Name, project,
                            score.Matched, score.Total, ScoringHelper.GetScoringValue(criteria, score), string.IsNullOrEmpty(score.ErrorText) ? "" : " (" + score.ErrorText + ")"));
                    }
                }

                foreach (ReportItem report in analysisSet.ReportItems.SelectMany(r => r.ReportItems))
                {
                    if (!RunReport(report, criteriaList, tasks, tasksByFile, engine, output))
                        result = 1;
                }
            }
            return result;
        }

        private static bool RunReport(ReportItem report, List<Criteria> criteriaList, List<IBelrovelTask> tasks,
            Dictionary<string, List<IBelrovelTask>> tasksByFile, ScoringEngine engine, TextWriter output)
        {
            report.ReportInterface = new PluginLoader().GetPluginList<ISPAReport>(typeof(ISPAReport)).FirstOrDefault(r => r.Id == report.ReportId);
            if (report.ReportInterface == null)
            {
                output.WriteLine("Report " + report.ReportName + " (" + report.ReportId + ") cannot be loaded here");
                return false;
            }
            output.WriteLine("Report: " + report.ReportInterface.ReportName);

            List<string> projects = tasksByFile.Keys.ToList();
            ReportOutput reportOutput = new ReportOutput
            {
                ProjectKeys = projects,
                ProjectSets = projects,
                ReportTypeId = report.ReportId,
                RunDate = DateTime.Now,
                StatusDate = tasks.Count > 0 ? tasks[0].StatusDate : DateTime.MinValue,
                Tasks = tasks,
                TotalTasks = tasks.Count,
                FirstTaskName = tasks.Count > 0 ? tasks[0].Name : "",
                LastTaskName = tasks.Count > 0 ? tasks[tasks.Count - 1].Name : ""
            };
            foreach (ReportItemInformation item in report.ReportItems)
            {
                ReportOutputItem outputItem = new ReportOutputItem
                {
                    RowNumber = item.RowNumber,
                    ColumnNumber = item.ColumnNumber,
                    Criteria = criteriaList.FirstOrDefault(c => c.FilterId == item.CriteriaId),
                    Score = new SerializableDictionary<string, Score>()
                };
                foreach (string project in projects)
                {
                    if (engine.Scores.ContainsKey(project) && engine.Scores[project].ContainsKey(item.CriteriaId))
                        outputItem.Score[project] = engine.Scores[project][item.CriteriaId];
                    if (engine.ScoresByProject.ContainsKey(project))
                        outputItem.FullScoresByProject[project] = engine.ScoresByProject[project];
                }
                reportOutput.OutputItems.Add(outputItem);
            }

            ISPAReport spaReport = report.ReportInterface;
            if (!spaReport.RunReport(tasksByFile, engine.ScoresByProject, projects, reportOutput))
            {
                output.WriteLine("Report failed: " + spaReport.LastError);
                return false;
            }
            if (spaReport.BuiltInRenderer)
            {
                spaReport.DisplayReport();
                PrintOutputs(spaReport.FinalOutputs, output);
                return true;
            }

            bool rendered = true;
            foreach (TargetOutputItem target in report.TargetOutputs)
            {
                IOutputRenderer renderer = OutputRendererPluginManager.Instance.GetOutputRenderer(target.RendererId);
                if (renderer == null)
                {
                    output.WriteLine("Renderer " + target.TargetName + " (" + target.RendererId + ") cannot be loaded here");
                    continue;
                }
                if (renderer.Initialize(SettingsFor(target, renderer, report.ReportId)) && renderer.RenderOutput(reportOutput, new FinalReportOutputInformation()))
                {
                    PrintOutputs(renderer.FinalOutputs, output);
                }
                else
                {
                    output.WriteLine("Renderer " + renderer.RendererName + " failed: " + renderer.LastError);
                    rendered = false;
                }
            }
            return rendered;
        }

        /// <summary>
        /// A target's saved renderer settings, or else the renderer's defaults for the report where it
        /// has them, or else an empty set; never null.
        /// </summary>
        private static Dictionary<string, string> SettingsFor(TargetOutputItem target, IOutputRenderer renderer, string reportId)
        {
            if (target.RendererSettings != null && target.RendererSettings.Count > 0)
                return new Dictionary<string, string>(target.RendererSettings);
            return (renderer.HasDefaultSettings ? renderer.GetDefaultSettings(reportId) : null) ?? new Dictionary<string, string>();
        }

        private static void PrintOutputs(List<OutputDefinition> outputs, TextWriter output)
        {
            foreach (OutputDefinition definition in outputs)
                output.WriteLine("Output: " + definition.DisplayName + " -> " + definition.OutputFileName);
        }

        public static int ListCriteria(TextWriter output)
        {
            foreach (ISPACriteria plugin in CriteriaPluginManager.Instance.GetCriteriaList())
            {
                GALDEVIOCriteriaWrapper criteria = new GALDEVIOCriteriaWrapper(plugin);
                output.WriteLine(criteria.CriteriaName + " " + criteria.id + " version " + criteria.Version + " by " + criteria.Author);
                output.WriteLine("  " + criteria.Description.Replace("\r\n", " "));
                if (criteria.HasInputs)
                    criteria.GetInputs.ForEach(i => output.WriteLine("  input " + i.InputName + " (" + i.InputType + ") = " + i.InputValue));
            }
            return 0;
        }

        /// <summary>
        /// Shows the licence-key form and prints the key entered.
        /// </summary>
        public static int License(TextWriter output)
        {
            using (EnterLicenseKeyForm form = new EnterLicenseKeyForm())
            {
                if (form.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    output.WriteLine("Cancelled");
                    return 1;
                }
                output.WriteLine("Key entered: " + form.EnteredKey);
            }
            return 0;
        }

        /// <summary>
        /// Opens a schedule tool window (part 002, WPF) on the running Project.
        /// </summary>
        private static void ShowTool(string tool)
        {
            System.Windows.Application application = new System.Windows.Application();
            Microsoft.Office.Interop.MSProject.Application app = new pculib.PCUtil().LaunchProject();
            // The windows write their logs and reports into the application data folder.
            Directory.CreateDirectory(Globals.AppDataFolder);
            System.Windows.Window window;
            switch (tool)
            {
                case "dcma":
                    window = new Tools.DCMA14ptAssessment(app, Globals.AppDataFolder, Globals.ApplicationTitle);
                    break;
                case "longestpath":
                    window = new Tools.LongestPath(app, new Tools.criticalpath.LongestPathSettings { ApplicationFolder = Globals.AppDataFolder, ApplicationTitle = Globals.ApplicationTitle });
                    break;
                case "circular":
                    window = new Tools.CircularDependencyChecker(app, Globals.AppDataFolder, Globals.ApplicationTitle);
                    break;
                default:
                    window = new Tools.ScheduleCompare(app, Globals.AppDataFolder, Globals.ApplicationTitle);
                    break;
            }
            application.Run(window);
        }
    }
}
