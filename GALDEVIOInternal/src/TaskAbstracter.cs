/*
 * Pulls tasks out of Microsoft Project files through a Project instance launched by PCUtil and
 * turns them into IBelrovelTask objects with the task driver plugins. ExtractTasks walks the
 * project sets, and for each new file ConvertProjectFiles opens it, resets and applies filters,
 * selects all tasks, converts each one with ConvertTask and fills the caller's flat task list,
 * per-file dictionary and project information. Errors and warnings go into ErrorList and
 * WarningList rather than being thrown, and a non-empty ErrorList is what ends a run early.
 * TaskExtractionEvent reports progress while this happens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GALDEVIOCommon;
using GALDEVIOInternal;
using GALDEVIOInternal.Objects;

using MSProject = Microsoft.Office.Interop.MSProject;
using pculib;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GALDEVIOInternal
{
    /// <summary>
    /// Progress payload raised through TaskExtractionEvent, naming the set, the file and a status
    /// line.
    /// </summary>
    public class TaskExtractionArgs : EventArgs
    {
        public ProjectSetItem ProjectSet { get; set; }
        public string ProjectFile { get; set; }
        public string StatusText { get; set; }
    }

    public class TaskAbstracter
    {
        /// <summary>
        /// Stays null until CreateInstance succeeds, and is then reused for every later file and
        /// run.
        /// </summary>
        MSProject._MSProject app;
        pculib.PCUtil pcUtil;
        /// <summary>
        /// Passed by ref for the optional COM parameters of WindowActivate.
        /// </summary>
        private object missing = System.Type.Missing;
        List<string> errorList = null;
        /// <summary>
        /// Created on first read; ExtractTasks clears it at the start of each run, but RunPrefilter
        /// only appends to it.
        /// </summary>
        public List<string> ErrorList
        {
            get
            {
                if (errorList == null)
                    errorList = new List<string>();
                return errorList;
            }
        }

        private List<string> warningList = null;
        public List<string> WarningList
        {
            get
            {
                if (warningList == null)
                    warningList = new List<string>();
                return warningList;
            }
        }

        /// <summary>
        /// A public delegate field, raised synchronously and only when a handler is attached, so
        /// handlers run on the extracting thread between tasks.
        /// </summary>
        public EventHandler<TaskExtractionArgs> TaskExtractionEvent;

        // Tasks matching in multiple project sets will be the same file, task unique ID combinations
        // These are not tracked when abstracting method is called, however
        // they are tracked in the extraction process.
        Dictionary<string, string> projectFilesExtracted = new Dictionary<string, string>();
        public TaskAbstracter()
        {
            pcUtil = new pculib.PCUtil();
        }

        /// <summary>
        /// Only MicrosoftProject sets reach a filter; Primavera records an error, and any other
        /// type returns false without one.
        /// </summary>
        public bool RunPrefilter(bool quickFilter, List<string> arguments, ProjectSetType setType)
        {
            switch (setType)
            {
                case ProjectSetType.MicrosoftProject:
                    return RunProjectPrefilter(quickFilter, arguments);
                case ProjectSetType.Primavera:
                    this.ErrorList.Add("Primavera not supported");
                    break;
            }
            return false;
        }

        private bool RunProjectPrefilter(bool quickFilter, List<string> arguments)
        {
            // Only the provider with this fixed Id is used, and the loop stops at the first match;
            // if none matches, the result is false with nothing logged.
            List<ITaskProvider> providers = TaskProviderPluginManager.Instance.GetTaskProviderList();
            bool succeeded = false;
            foreach (ITaskProvider provider in providers)
            {
                if (provider.Id == "E42E8CE9-86BB-4e9a-9241-A5DA8D04CCD7")
                {
                    if (quickFilter)
                    {
                        succeeded = provider.RunCustomFilter(arguments);
                        // The provider's LastError is appended whether or not the filter
                        // succeeded, so the list can hold empty entries.
                        this.ErrorList.Add(provider.LastError);
                        break;
                    }
                    else 
                    {
                        // The full filter takes only arguments[0]; an empty list throws here.
                        succeeded = provider.RunFilter(arguments[0]);
                        this.ErrorList.Add(provider.LastError);
                        break;
                    }
                    
                }
            }
            return succeeded;
        }

        /// <summary>
        /// Does nothing once app is set. A failed launch is logged and leaves app null, which makes
        /// ConvertProjectFiles skip every file; the logged error then stops ExtractTasks.
        /// </summary>
        public void CreateInstance()
        {
            if (app == null)
            {
                try
                {
                    app = pcUtil.LaunchProject();
                }
                catch (Exception err)
                {
                    ErrorList.Add(err.Message + System.Environment.NewLine + err.StackTrace);
                }
            }
        }

        /// <summary>
        /// Build task list by converting the tasks of each project set with the loaded task drivers.
        /// </summary>
        /// <param name="tasks">The task list.</param>
        /// <param name="tasksByFile">Tasks by file.</param>
        /// <param name="projectInfo">Project information by file.</param>
        /// <param name="projectSets">The project sets.</param>
        /// <returns>False if an error was recorded.</returns>
        public bool ExtractTasks(List<IBelrovelTask> tasks, Dictionary<string, List<IBelrovelTask>> tasksByFile, 
            Dictionary<string, ProjectInformation> projectInfo, List<ProjectSetItem> projectSets)
        {
            // Files are tracked per run only; a file that appears in two sets of the same run is
            // extracted once.
            projectFilesExtracted.Clear();
            bool succeeded = true;
            ErrorList.Clear();
            WarningList.Clear();

            foreach (ProjectSetItem projectSet in projectSets)
            {
                switch (projectSet.ProjectSetType)
                {
                    case ProjectSetType.MicrosoftProject:
                        ConvertProjectFiles(tasks, tasksByFile, projectInfo, projectSet);
                        // The return value of ConvertProjectFiles is not used; any logged error,
                        // including a driver message or a converted task's HadError message, ends
                        // the whole run after this set.
                        if (ErrorList.Count > 0)
                            return false;
                        break;
                    case ProjectSetType.Primavera:
                        // A Primavera set stops the run even if earlier sets were already
                        // converted into the caller's collections.
                        ErrorList.Add("Primavera not supported in this release.");
                        return false;
                        
                }
            }
            return succeeded;
        }

        /// <summary>
        /// Applies the file set's prefilter to the active project and returns false after logging
        /// the first non-empty message from ProjectUtils; with UsingPrefilter off it changes
        /// nothing and returns true.
        /// </summary>
        private bool RunProjectGlobalPrefilter(ProjectFileSet projectSet)
        {
            string err = "";
            if (projectSet.UsingPrefilter)
            {
                if (!projectSet.UseQuickFilter)
                {
                    err = ProjectUtils.TryFilterApply(app, projectSet.CustomFilterName, false, "", "");
                    if (!string.IsNullOrEmpty(err))
                    {
                        ErrorList.Add(err);
                        return false;
                    }
                }else
                {
                    // Turns the stored operator into the test wording passed to the filter edit,
                    // such as >= into is greater than or equal to; an unlisted operator keeps =.
                    string OpDescription = "=";
                      switch (projectSet.OperatorType)
                      {
                          case "=":
                              OpDescription = "equals";
                              break;
                          case "<>":
                              OpDescription = "does not equal";
                              break;
                          case "<":
                              OpDescription = "is less than";
                              break;
                          case "<=":
                              OpDescription = "is less than or equal to";
                              break;
                          case ">":
                              OpDescription = "is greater than";
                              break;
                          case ">=":
                              OpDescription = "is greater than or equal to";
                              break;
                      }
                     // The quick filter is always written under the same name, so each file set
                     // overwrites the previous definition before it is applied below.
                     err =  ProjectUtils.TryFilterEdit(app, "GALDEVIO: Global Filter", true, true, true, false,
                        "", projectSet.QuickFilterName, "", OpDescription, projectSet.QuickFilterValue, "And", false, false);

                     if (!string.IsNullOrEmpty(err))
                     {
                         ErrorList.Add(err);
                         return false;
                     }
                     err = ProjectUtils.TryFilterApply(app, "GALDEVIO: Global Filter", false, "", "");

                     if (!string.IsNullOrEmpty(err))
                     {
                         ErrorList.Add(err);
                         return false;
                     }

                }
            }
            return true;
        }

        /// <summary>
        /// Converts one Microsoft Project set. The method returns on the first failure from a
        /// ProjectUtils helper or the selection checks, and an exception stops the remaining files
        /// through the break below.
        /// </summary>
        private bool ConvertProjectFiles(List<IBelrovelTask> tasks, Dictionary<string, List<IBelrovelTask>> tasksByFile, 
            Dictionary<string, ProjectInformation> projectInfo, ProjectSetItem projectSet)
        {
            CreateInstance();
            bool hadError = false;
            
            if (!hadError)
            {
                // With no running Project instance nothing is converted and true is returned; if
                // CreateInstance failed, its error is already in ErrorList.
                if (app != null)
                {
                    foreach (ProjectFileSet fileSet in projectSet.ProjectFiles)
                    {
                        string project = fileSet.FileName;
                        if (TaskExtractionEvent != null)
                            TaskExtractionEvent(this, new TaskExtractionArgs() { ProjectFile = fileSet.FileName, ProjectSet = projectSet, StatusText = "Beginning extraction" });

                        List<IBelrovelTask> fileTasks = new List<IBelrovelTask>();

                        // A file already seen in this run is skipped entirely, so it gets no
                        // second tasksByFile entry and its tasks are not added again.
                        if (!projectFilesExtracted.ContainsKey(project))
                        {
                            projectFilesExtracted.Add(project, project);
                            try
                            {
                                // A placeholder set works on whichever project is already active
                                // instead of opening a file.
                                if (!projectSet.CurrentProjectPlaceholder)
                                {
                                    string errMsg = ProjectUtils.TryOpenFile(app, project, false);
                                    if (!string.IsNullOrEmpty(errMsg))
                                    {
                                        hadError = true;
                                        ErrorList.Add(errMsg);
                                        return false;
                                    }
                                }

                                // Add throws if the caller's dictionary already holds this file,
                                // and the catch below logs that as an error.
                                projectInfo.Add(project, new ProjectInformation() { DayDuration = app.ActiveProject.HoursPerDay});
                                // Every ProjectUtils helper here reports failure as a non-empty
                                // message; success is null or empty.
                                string err = ProjectUtils.TryApplyAllTasksFilter(app);
                                if (!string.IsNullOrEmpty(err))
                                {
                                    hadError = true;
                                    ErrorList.Add(err);
                                    return false;
                                }

                                err = ProjectUtils.TryShowAllTasks(app);
                                if (!string.IsNullOrEmpty(err))
                                {
                                    hadError = true;
                                    ErrorList.Add(err);
                                    return false;
                                }

                                // The prefilter logs its own message, so only the flag is set
                                // here.
                                if (!RunProjectGlobalPrefilter(fileSet))
                                {
                                    hadError = true;
                                    return false;
                                }

                                // Keyed by the task's UniqueID as a string and also holding
                                // outline children, so a task already brought in as a child of an
                                // earlier task is reused instead of converted again.
                                Dictionary<string, IBelrovelTask> convertedTasks = new Dictionary<string, IBelrovelTask>();

                                // Stays MinValue when StatusDate is null or reads NA.
                                DateTime statusDate = DateTime.MinValue;

                                // Activating the opened file's window makes ActiveProject and
                                // SelectAll refer to it rather than to another open project.
                                if (!projectSet.CurrentProjectPlaceholder)
                                    app.WindowActivate(project, ref missing, ref missing);
                                if (app.ActiveProject.StatusDate != null && app.ActiveProject.StatusDate.ToString() != "NA")
                                    statusDate = Convert.ToDateTime(app.ActiveProject.StatusDate);
                                app.SelectAll();

                                if (app.ActiveSelection == null || app.ActiveSelection.Tasks == null)
                                {
                                    ErrorList.Add("Error obtaining the active selection");
                                    return false;
                                }

                                if (app.ActiveSelection.Tasks == null || app.ActiveSelection.Tasks.Count == 0)
                                {
                                    ErrorList.Add("No tasks found to analyze");
                                    return false;
                                }

                                if (projectSet.CurrentProjectPlaceholder)
                                    projectSet.Name = app.ActiveProject.Name;

                                foreach (MSProject.Task topTask in app.ActiveSelection.Tasks)
                                {
                                    if (topTask != null)
                                    {
                                        IBelrovelTask convertedTask = null;
                                        if (TaskExtractionEvent != null)
                                            TaskExtractionEvent(this, new TaskExtractionArgs() { ProjectFile = project, ProjectSet = projectSet, StatusText = "Extracting task " + topTask.Name });

                                        if (convertedTasks.ContainsKey(topTask.UniqueID.ToString()))
                                        {
                                            convertedTask = convertedTasks[topTask.UniqueID.ToString()];
                                        }
                                        else
                                        {
                                            // A task no driver could convert is skipped; only the
                                            // drivers' own messages are logged for it.
                                            convertedTask = ConvertTask(topTask, project);
                                            if (convertedTask == null)
                                                continue;
                                            if (convertedTask.HadWarning)
                                                WarningList.Add(convertedTask.LastMessage);
                                            if (convertedTask.HadError)
                                                ErrorList.Add(convertedTask.LastMessage);

                                            // Registers the task and, recursively, its outline
                                            // children under their own UniqueIDs.
                                            AddToTaskDictionary(topTask.UniqueID.ToString(), convertedTasks, convertedTask);
                                        }
                                        // Overwritten after registration, so the dictionary keeps
                                        // the plain id while the task carries the file prefix;
                                        // task 12 in plan.mpp becomes plan.mpp|12.
                                        convertedTask.UniqueID = project + "|" + topTask.UniqueID;

                                        if (convertedTask != null)
                                        {
                                            // the status date is the same for all tasks in the file
                                            convertedTask.StatusDate = statusDate;
                                            tasks.Add(convertedTask);
                                            fileTasks.Add(convertedTask);
                                        }
                                    }
                                }
                                // Reached only if every task was processed; an exception skips
                                // this entry for the file.
                                tasksByFile.Add(project, fileTasks);
                            }
                            catch (Exception e)
                            {
                                hadError = true;
                                string desc = e.Message + System.Environment.NewLine + e.StackTrace;
                                if (e.InnerException != null)
                                    desc += e.InnerException.Message + System.Environment.NewLine + e.InnerException.StackTrace;
                                ErrorList.Add(desc);
                            }
                            if (hadError)
                                // break out if there are problems
                                break;
                        }
                    }
                }
            }

            return !hadError;
        }

        /// <summary>
        /// The first task stored under an id wins, but recursion into its children still runs when
        /// the id is already present.
        /// </summary>
        private void AddToTaskDictionary(string taskUniqueId, Dictionary<string, IBelrovelTask> taskDictionary, IBelrovelTask convertedTask)
        {
            if (!taskDictionary.ContainsKey(taskUniqueId))
                taskDictionary.Add(taskUniqueId, convertedTask);

            if (convertedTask.OutlineChildren != null && convertedTask.OutlineChildren.Count > 0)
            {
                foreach (IBelrovelTask child in convertedTask.OutlineChildren)
                {
                    AddToTaskDictionary(child.UniqueID, taskDictionary, child);
                }
            }
        }

        /// <summary>
        /// Every driver whose CanConvert accepts the task is tried in list order, and a later
        /// success replaces an earlier one; null means no driver succeeded. Initialize runs before
        /// each Convert, and the stored result is driver.Copy() because the same driver objects
        /// from TaskDriverPluginManager serve every task.
        /// </summary>
        private IBelrovelTask ConvertTask(Object task, string fileName)
        {
            IBelrovelTask convertedTask = null;

            List<IBelrovelTask> drivers = TaskDriverPluginManager.Instance.GetTaskDriverList();

            foreach (IBelrovelTask driver in drivers)
            {
                if (driver.CanConvert(task))
                {
                    driver.Initialize();
                    if (driver.Convert(task, fileName))
                    {
                          convertedTask = driver.Copy();
                    }else if (driver.HadError)
                        ErrorList.Add(driver.LastMessage);
                    else if (driver.HadWarning)
                        WarningList.Add(driver.LastMessage);
                }
            }

            return convertedTask;
        }
    }
}
