/*
 * The task provider for Microsoft Project: runs filters on the active project and counts or
 * shows tasks through them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALDEVIOCommon;
using Microsoft.Office.Interop.MSProject;

namespace GALDEVIOInternal
{
    public class ProjectTaskProvider : ITaskProvider
    {
        private const string QuickFilterName = "GALDEVIO: Quick Filter";
        private const string MarkedFilterName = "GALDEVIO: Marked Tasks";
        private readonly List<ErrorTask> errorTasks = new List<ErrorTask>();

        public string Id
        {
            get { return "E42E8CE9-86BB-4e9a-9241-A5DA8D04CCD7"; }
        }

        public string ProviderName
        {
            get { return "Project"; }
        }

        public string LastError { get; private set; } = "";

        public List<ErrorTask> ErrorTasks
        {
            get { return errorTasks; }
        }

        private static _MSProject App
        {
            get { return new pculib.PCUtil().LaunchProject(); }
        }

        /// <summary>
        /// Records err as LastError; true when there was none.
        /// </summary>
        private bool Succeeded(string err)
        {
            LastError = err ?? "";
            return LastError == "";
        }

        public bool SetActiveProject(string activeProject)
        {
            object missing = Type.Missing;
            try
            {
                App.WindowActivate(activeProject, ref missing, ref missing);
                return Succeeded("");
            }
            catch (Exception ex)
            {
                return Succeeded(ex.Message);
            }
        }

        public bool RunFilter(string filterName)
        {
            return Succeeded(ProjectUtils.TryFilterApply(App, filterName, false, "", ""));
        }

        /// <summary>
        /// The quick filter: arguments are the field, the test (such as "equals") and the value.
        /// </summary>
        public bool RunCustomFilter(List<string> arguments)
        {
            _MSProject app = App;
            string err = ProjectUtils.TryFilterEdit(app, QuickFilterName, true, true, true, false,
                "", arguments[0], "", arguments[1], arguments[2], "And", false, false);
            return Succeeded(err) && Succeeded(ProjectUtils.TryFilterApply(app, QuickFilterName, false, "", ""));
        }

        public List<string> GetFilterList(string location)
        {
            return new ProjectUtils().GetFilterList(location);
        }

        /// <summary>
        /// Applies the named filter to the active project and counts the tasks it shows whose
        /// UniqueID is among filteredIds; the filter's tasks stay selected.
        /// </summary>
        public int CountByFilter(string filterName, List<string> filteredIds)
        {
            _MSProject app = App;
            if (!Succeeded(ProjectUtils.TryFilterApply(app, filterName, false, "", "")))
                return -1;
            app.SelectAll();
            HashSet<string> ids = new HashSet<string>(filteredIds);
            int count = 0;
            foreach (Task task in app.ActiveSelection.Tasks)
            {
                if (task != null && ids.Contains(task.UniqueID.ToString()))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Marks the tasks given as "project|UniqueID" in the active project and shows them
        /// through a filter on the Marked field. Tasks that cannot be found go to ErrorTasks.
        /// </summary>
        public bool PerformFilterOnTasks(List<string> tasks)
        {
            _MSProject app = App;
            errorTasks.Clear();
            Dictionary<string, Task> byUniqueId = new Dictionary<string, Task>();
            foreach (Task task in app.ActiveProject.Tasks)
            {
                if (task != null)
                {
                    task.Marked = false;
                    byUniqueId[task.UniqueID.ToString()] = task;
                }
            }

            foreach (string id in tasks)
            {
                string project = id.Substring(0, Math.Max(id.LastIndexOf('|'), 0));
                string uniqueId = id.Substring(id.LastIndexOf('|') + 1);
                if (byUniqueId.ContainsKey(uniqueId))
                    byUniqueId[uniqueId].Marked = true;
                else
                    errorTasks.Add(new ErrorTask(uniqueId, project, ""));
            }

            string err = ProjectUtils.TryFilterEdit(app, MarkedFilterName, true, true, true, false,
                "", "Marked", "", "equals", "Yes", "And", false, false);
            return Succeeded(err) && Succeeded(ProjectUtils.TryFilterApply(app, MarkedFilterName, false, "", "")) && errorTasks.Count == 0;
        }

        public double GetDayDuration()
        {
            return ProjectUtils.ParseProjectDouble(App.ActiveProject.HoursPerDay);
        }
    }
}
