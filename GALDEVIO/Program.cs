/*
 * The start: runs an analysis over analysis sets and a criteria file and shows its output displays,
 * sets a target output's renderer settings, lists the criteria plug-ins, shows the licence-key form
 * and opens the schedule tools. Its WPF windows (the main window first, owning the others) are
 * created in methods of their own, so that the rest runs where WPF cannot be loaded.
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
            "       GALDEVIO output <analysis-sets.xml> <target-name>\n" +
            "       GALDEVIO criteria\n" +
            "       GALDEVIO license\n" +
            "       GALDEVIO dcma | longestpath | circular | compare [plan]";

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
                case "output":
                    if (args.Length == 3)
                        return Output(args[1], args[2], output);
                    break;
                case "criteria":
                    return ListCriteria(output);
                case "license":
                    return License(output);
                case "dcma":
                case "longestpath":
                case "circular":
                case "compare":
                    if (args.Length <= 2)
                        return Tool(args[0], args.Length == 2 ? args[1] : null, output);
                    break;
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
            AnalysisSetItems analysis = ReadAnalysis(analysisFile, output);
            if (analysis == null)
                return 1;
            List<Criteria> criteriaList = new List<Criteria>();
            if (!new CriteriaFileManager().Open(ref criteriaList, criteriaFile))
            {
                output.WriteLine("Cannot open the criteria file " + criteriaFile);
                return 1;
            }

            int result = 0;
            List<KeyValuePair<IOutputRenderer, OutputDefinition>> displays = new List<KeyValuePair<IOutputRenderer, OutputDefinition>>();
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
                    if (!RunReport(report, criteriaList, tasks, tasksByFile, engine, displays, output))
                        result = 1;
                }
            }
            if (displays.Count > 0)
                ShowOutputDisplays(displays);
            return result;
        }

        /// <summary>
        /// The analysis sets saved in the file, or null (with a line saying so) where it is not there.
        /// </summary>
        private static AnalysisSetItems ReadAnalysis(string analysisFile, TextWriter output)
        {
            if (!File.Exists(analysisFile))
            {
                output.WriteLine("Cannot read the analysis file " + analysisFile);
                return null;
            }
            using (StreamReader reader = new StreamReader(analysisFile))
            {
                return (AnalysisSetItems)new XmlSerializer(typeof(AnalysisSetItems)).Deserialize(reader);
            }
        }

        private static bool RunReport(ReportItem report, List<Criteria> criteriaList, List<IBelrovelTask> tasks,
            Dictionary<string, List<IBelrovelTask>> tasksByFile, ScoringEngine engine,
            List<KeyValuePair<IOutputRenderer, OutputDefinition>> displays, TextWriter output)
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
                if (requestingRenderers.Add(renderer))
                    renderer.OutputRequest += (sender, e) => ShowRequestedTasks(e, output);
                if (renderer.Initialize(SettingsFor(target, renderer, report.ReportId)) && renderer.RenderOutput(reportOutput, new FinalReportOutputInformation()))
                {
                    PrintOutputs(renderer.FinalOutputs, output);
                    displays.AddRange(renderer.FinalOutputs.Where(d => d.HasOutputDisplay).Select(d => new KeyValuePair<IOutputRenderer, OutputDefinition>(renderer, d)));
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
        /// The renderers whose output requests the start handles (each instance once, as the plug-in
        /// manager hands out one instance for every target that names it).
        /// </summary>
        private static readonly HashSet<IOutputRenderer> requestingRenderers = new HashSet<IOutputRenderer>();

        /// <summary>
        /// A renderer's output request (the Scorecard's "(N tasks)" link): makes the plan of the
        /// score's matched tasks ("plan|UniqueID") the active one and shows those tasks in the
        /// running Project.
        /// </summary>
        public static void ShowRequestedTasks(RendererEventArgs e, TextWriter output)
        {
            ITaskProvider provider = TaskProviderPluginManager.Instance.GetTaskProviderList()[0];
            string first = e.Score.MatchedIds.FirstOrDefault();
            if ((first == null || provider.SetActiveProject(first.Substring(0, first.LastIndexOf('|')))) && provider.PerformFilterOnTasks(e.Score.MatchedIds))
                return;
            output.WriteLine("Cannot show the tasks of " + e.Criteria.Name + ": " + provider.LastError);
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

        /// <summary>
        /// Shows the settings window of the renderer of each target output of that name in the
        /// file's reports, starting from the settings it is rendered with, and saves what the
        /// windows return in the file.
        /// </summary>
        public static int Output(string analysisFile, string targetName, TextWriter output)
        {
            AnalysisSetItems analysis = ReadAnalysis(analysisFile, output);
            if (analysis == null)
                return 1;
            var targets = analysis.AnalysisSets.SelectMany(a => a.ReportItems).SelectMany(r => r.ReportItems)
                .SelectMany(r => r.TargetOutputs.Where(t => t.TargetName == targetName).Select(t => new { Report = r, Target = t })).ToList();
            if (targets.Count == 0)
            {
                output.WriteLine("No report has a target output named " + targetName);
                return 1;
            }

            int result = 0;
            bool shown = false;
            foreach (var item in targets)
            {
                IOutputRenderer renderer = OutputRendererPluginManager.Instance.GetOutputRenderer(item.Target.RendererId);
                if (renderer == null)
                {
                    output.WriteLine("Renderer " + targetName + " (" + item.Target.RendererId + ") cannot be loaded here");
                    result = 1;
                }
                else if (!renderer.HasCustomSettings)
                {
                    output.WriteLine("Renderer " + renderer.RendererName + " has no settings window");
                }
                else
                {
                    Dictionary<string, string> settings = SettingsFor(item.Target, renderer, item.Report.ReportId);
                    shown = true;
                    if (ShowSettingsWindow(renderer, ref settings))
                    {
                        item.Target.RendererSettings = new SerializableDictionary<string, string>(settings);
                        output.WriteLine("Settings of " + targetName + " kept for " + item.Report.ReportName);
                    }
                }
            }
            if (shown)
            {
                CloseMainWindow();
                using (StreamWriter writer = new StreamWriter(analysisFile))
                {
                    new XmlSerializer(typeof(AnalysisSetItems)).Serialize(writer, analysis);
                }
            }
            return result;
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
        /// Opens a schedule tool window (GALDEVIO.Tools, WPF) on the running Project, after opening the
        /// plan given in it.
        /// </summary>
        public static int Tool(string tool, string plan, TextWriter output)
        {
            Microsoft.Office.Interop.MSProject.Application app = new pculib.PCUtil().LaunchProject();
            string error = plan == null ? "" : ProjectUtils.TryOpenFile(app, plan, false);
            if (error != "")
            {
                output.WriteLine("Error: " + error);
                return 1;
            }
            // Mono has no WPF: the windows' types cannot be loaded.
            if (Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
            {
                output.WriteLine("WPF is not available here");
                return 1;
            }
            try
            {
                ShowTool(tool, app);
                return 0;
            }
            catch (Exception ex)
            {
                output.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// The start's main window, titled with the application's title: the WPF Application's
        /// first window, shown before the others, which take it as their owner.
        /// </summary>
        private static void ShowMainWindow()
        {
            System.Windows.Application application = System.Windows.Application.Current ?? new System.Windows.Application();
            if (application.MainWindow == null)
            {
                application.MainWindow = new System.Windows.Window { Title = Globals.ApplicationTitle, Width = 480, Height = 160 };
                application.MainWindow.Show();
            }
        }

        /// <summary>
        /// A renderer's settings window (modal), over the main window.
        /// </summary>
        private static bool ShowSettingsWindow(IOutputRenderer renderer, ref Dictionary<string, string> settings)
        {
            ShowMainWindow();
            return renderer.ShowCustomSettingsForm(ref settings);
        }

        /// <summary>
        /// Closes the main window, the last one open, at the end of a command that shows no tool.
        /// </summary>
        private static void CloseMainWindow()
        {
            System.Windows.Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// Shows each output display in a window owned by the main window, one after another (a
        /// renderer's outputs may share one display control); the program ends when they are closed.
        /// </summary>
        private static void ShowOutputDisplays(List<KeyValuePair<IOutputRenderer, OutputDefinition>> displays)
        {
            ShowMainWindow();
            foreach (KeyValuePair<IOutputRenderer, OutputDefinition> display in displays)
            {
                System.Windows.Window window = new System.Windows.Window { Owner = System.Windows.Application.Current.MainWindow, Title = display.Value.DisplayName, Width = 900, Height = 650 };
                window.Content = display.Key.DoOutputDisplay(display.Value);
                window.ShowDialog();
                window.Content = null;
            }
            CloseMainWindow();
        }

        /// <summary>
        /// The tool window, owned by the main window; closing it ends the program.
        /// </summary>
        private static void ShowTool(string tool, Microsoft.Office.Interop.MSProject.Application app)
        {
            ShowMainWindow();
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
            // Also reached when the main window is closed first, as it closes the windows it owns.
            window.Closed += (sender, e) => System.Windows.Application.Current.Shutdown();
            window.Show();
            System.Windows.Application.Current.Run();
        }
    }
}
