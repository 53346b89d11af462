// Stand-in for the Microsoft Project interop assembly, used where Project cannot run.
// An open plan, its task rows (1-based; a blank row is a null entry), its links and its selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.MSProject
{
    public class Project
    {
        internal readonly List<Task> Rows = new List<Task>();   // index + 1 = task ID
        internal readonly List<Link> Links = new List<Link>();
        internal List<Task> Selected = new List<Task>();
        internal string FilterName = "All Tasks", OpenedAs;
        internal bool Highlight, Blank;
        internal DateTime Stamp;
        object start, finish;

        public string Name { get; internal set; }
        public string FullName { get; internal set; }
        /// <summary>
        /// StatusDate and HoursPerDay can be set only from inside this stub, while in Project both
        /// properties are read/write.
        /// </summary>
        public object StatusDate { get; internal set; } = "NA";
        public double HoursPerDay { get; internal set; } = 8;
        public bool ReadOnly { get; internal set; }
        public object Start
        {
            get => start ?? Rows.Where(t => t != null && t.F.ContainsKey("Start")).Select(t => t.F["Start"]).OfType<DateTime>()
                .DefaultIfEmpty(DateTime.Today.AddHours(8)).Min();
            internal set => start = value;
        }
        public object Finish
        {
            get => finish ?? Rows.Where(t => t != null).Select(t => t.Finish).OfType<DateTime>().DefaultIfEmpty((DateTime)Start).Max();
            internal set => finish = value;
        }
        public Tasks Tasks => new Tasks(this, Rows);
        public Application Application => new Application();
        public List<string> TaskFilterList => Filter.Names();

        internal static Project NewBlank() => new Project { Name = "Project1", FullName = "Project1", OpenedAs = "Project1", Blank = true };
        internal bool Untouched => Blank && Rows.Count == 0;
        internal string ShortName => Name.LastIndexOf('.') > 0 ? Name.Substring(0, Name.LastIndexOf('.')) : Name;

        internal bool Answers(string n) =>
            new[] { Name, FullName, OpenedAs }.Any(x => string.Equals(x, n, StringComparison.OrdinalIgnoreCase))
            || string.Equals(n?.Split('\\', '/').Last(), Name, StringComparison.OrdinalIgnoreCase);

        /// <summary>The tasks the view shows under the applied filter, in row order.</summary>
        internal List<Task> Shown()
        {
            List<Task> all = Rows.Where(t => t != null).ToList();
            Filter f = Filter.Find(FilterName);
            if (f == null || Highlight) return all;
            List<Task> hit = all.Where(f.Matches).ToList();
            if (f.ShowSummaryTasks)
                hit = all.Where(t => hit.Contains(t) || hit.Any(h => h.OutlineNumber.StartsWith(t.OutlineNumber + "."))).ToList();
            return hit;
        }

        internal string LinkText(Task t, bool predecessors, Func<Task, string> key) => string.Join(",",
            Links.Where(l => (predecessors ? l.Succ : l.Pred) == t && (predecessors || l.Raw == null))
                 .Select(l => l.Raw ?? key(predecessors ? l.Pred : l.Succ) + (l.Type != "FS" || l.Lag != "" ? l.Type : "") + l.Lag));

        internal Task Add(string name, int before)
        {
            Task t = new Task(this);
            t.F["Name"] = name;
            t.F["UniqueID"] = Rows.Where(r => r != null).Select(r => r.UniqueID).DefaultIfEmpty(0).Max() + 1;
            t.F["Duration"] = (int)Math.Round(HoursPerDay * 60);   // a new task lasts one day
            Rows.Insert(before >= 1 && before <= Rows.Count ? before - 1 : Rows.Count, t);
            t.Reschedule();
            return t;
        }

        internal void Remove(Task t)
        {
            Rows.Remove(t);
            Links.RemoveAll(l => l.Pred == t || l.Succ == t);
            Selected.Remove(t);
        }
    }

    /// <summary>A task link; Raw holds a link to another file, kept as written.</summary>
    internal class Link
    {
        internal Task Pred, Succ;
        internal string Type = "FS", Lag = "", Raw;
    }

    public class Tasks : IEnumerable<Task>
    {
        readonly Project project;
        readonly List<Task> list;
        internal Tasks(Project project, List<Task> list) { this.project = project; this.list = list; }

        public int Count => list.Count;
        public Task this[int index] => list[index - 1];
        public Task Add(object name, object before) => project.Add(Application.Str(name) ?? "", before is int b ? b : 0);
        public IEnumerator<Task> GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Selection
    {
        internal Selection(Tasks tasks) { Tasks = tasks; }
        public Tasks Tasks { get; }
    }
}
