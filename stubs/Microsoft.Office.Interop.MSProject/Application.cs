// Stand-in for the Microsoft Project interop assembly, used where Project cannot run.
// The application: one shared running instance (every Application sees the same open projects,
// active project, filters, selection and options), the enums, and the error it raises.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.MSProject
{
    public enum PjConstraintType { pjASAP = 0, pjALAP = 1, pjMSO = 2, pjMFO = 3, pjSNET = 4, pjSNLT = 5, pjFNET = 6, pjFNLT = 7 }
    public enum PjCalculation { pjManual = 0, pjAutomatic = 1 }
    public enum PjWindowState { pjMaximized = 1, pjMinimized = 2 }
    public enum PjPoolOpen { pjPromptPool = 0, pjDoNotOpenPool = 1 }

    public interface _MSProject
    {
        Application Application { get; }
        Project ActiveProject { get; }
        Selection ActiveSelection { get; }
        PjCalculation Calculation { get; }
        PjWindowState WindowState { get; set; }
        void FileOpen(object name, object readOnly, object merge, object a4, object a5, object a6, object a7, object a8,
            object a9, object a10, object a11, PjPoolOpen openPool, object a13, object a14, object a15, object a16);
        void WindowActivate(object windowName, ref object a2, ref object a3);
        void FilterEdit(object name, object taskFilter, object create, object overwriteExisting, object parenthesis, object newName,
            object fieldName, object newFieldName, object test, object value, object operation, object showInMenu, object showSummaryTasks);
        void FilterApply(object name, object highlight, object value1, object value2);
        void SelectAll();
        void OutlineShowAllTasks();
        void OptionsCalculation(object automatic, object a2, object a3, object a4, object a5, object a6, object a7, object a8,
            object a9, object a10, object a11, object a12, object a13, object a14, object a15, object a16);
        void ViewApply(object name, object a2, object a3);
        void About();
    }

    /// <summary>Creating one attaches to the single running instance (the shared state below).</summary>
    public class Application : _MSProject
    {
        internal static readonly List<Project> Open = new List<Project> { Project.NewBlank() };
        internal static Project Active = Open[0];
        static PjCalculation calculation = PjCalculation.pjAutomatic;
        static PjWindowState windowState = PjWindowState.pjMaximized;

        Application _MSProject.Application => this;
        public Project ActiveProject => Active;
        public Selection ActiveSelection => new Selection(Active == null ? null : new Tasks(Active, Active.Selected));
        public PjCalculation Calculation => calculation;
        public PjWindowState WindowState { get => windowState; set => windowState = value; }

        /// <summary>
        /// Reads the tab-separated plan file described in PlanFile rather than a Project file. Of
        /// its arguments it uses only name and readOnly; merge, openPool and the rest are ignored,
        /// whereas Project acts on them.
        /// </summary>
        public void FileOpen(object name, object readOnly, object merge, object a4, object a5, object a6, object a7, object a8,
            object a9, object a10, object a11, PjPoolOpen openPool, object a13, object a14, object a15, object a16)
        {
            string given = Str(name) ?? throw Error("FileOpen needs a file name.");
            string path = new[] { given, given.Replace('\\', '/') }.FirstOrDefault(System.IO.File.Exists)
                ?? throw Error("The file \"" + given + "\" was not found.");
            string full = System.IO.Path.GetFullPath(path);
            Project p = Open.FirstOrDefault(o => string.Equals(o.FullName, full, StringComparison.OrdinalIgnoreCase));
            if (p != null && p.Stamp == System.IO.File.GetLastWriteTimeUtc(full)) { Active = p; return; }
            Project fresh = PlanFile.Read(full, given);
            if (Bool(readOnly, false)) fresh.ReadOnly = true;
            if (p != null) Open[Open.IndexOf(p)] = fresh; else Open.Add(fresh);
            if (Active != null && Active.Untouched && Active != fresh) Open.Remove(Active);
            Active = fresh;
        }

        public void WindowActivate(object windowName, ref object a2, ref object a3)
        {
            string n = Str(windowName);
            Active = Open.FirstOrDefault(p => p.Answers(n)) ?? throw Error("There is no window named \"" + n + "\".");
        }

        /// <summary>
        /// taskFilter and showInMenu are ignored, and every filter here is a task filter, whereas
        /// Project makes a resource filter when taskFilter is false.
        /// </summary>
        public void FilterEdit(object name, object taskFilter, object create, object overwriteExisting, object parenthesis, object newName,
            object fieldName, object newFieldName, object test, object value, object operation, object showInMenu, object showSummaryTasks)
            => Filter.Edit(Str(name), Bool(create, false), Bool(overwriteExisting, false), Bool(parenthesis, false), Str(newName),
                Str(fieldName), Str(newFieldName), Str(test), value is Missing ? null : value, Str(operation),
                showSummaryTasks is Missing ? (bool?)null : Bool(showSummaryTasks, false));

        /// <summary>
        /// value1 and value2 are ignored here, whereas Project uses them to answer the prompts of
        /// an interactive filter.
        /// </summary>
        public void FilterApply(object name, object highlight, object value1, object value2)
        {
            Project p = Active ?? throw Error("No project is open.");
            string n = Str(name);
            if (Filter.Find(n) == null) throw Error("The filter \"" + n + "\" does not exist.");
            p.FilterName = n;
            p.Highlight = Bool(highlight, false);
            List<Task> shown = p.Shown();
            p.Selected = p.Selected.Where(shown.Contains).ToList();
            if (p.Selected.Count == 0 && shown.Count > 0) p.Selected.Add(shown[0]);
        }

        public void SelectAll() { if (Active != null) Active.Selected = Active.Shown(); }
        public void OutlineShowAllTasks() { }   // nothing is ever collapsed here

        /// <summary>
        /// Only automatic is read. Project also applies the other calculation options these
        /// arguments carry.
        /// </summary>
        public void OptionsCalculation(object automatic, object a2, object a3, object a4, object a5, object a6, object a7, object a8,
            object a9, object a10, object a11, object a12, object a13, object a14, object a15, object a16)
        {
            if (!(automatic is Missing)) calculation = Bool(automatic, true) ? PjCalculation.pjAutomatic : PjCalculation.pjManual;
        }

        public void ViewApply(object name, object a2, object a3) { }   // views are not modelled
        /// <summary>
        /// Does nothing in this stub, whereas Project shows its About dialog box.
        /// </summary>
        public void About() { }

        internal static COMException Error(string message) => new COMException(message, unchecked((int)0x80004005));
        internal static string Str(object o) => o == null || o is Missing ? null : Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
        internal static bool Bool(object o, bool dflt)
        {
            if (o == null || o is Missing) return dflt;
            if (o is bool b) return b;
            string s = Str(o).Trim().ToLowerInvariant();
            if (s == "true" || s == "yes" || s == "1" || s == "-1") return true;
            if (s == "false" || s == "no" || s == "0") return false;
            throw Error("\"" + s + "\" is not a Yes/No value.");
        }
    }
}
