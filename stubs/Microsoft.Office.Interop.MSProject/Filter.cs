// Stand-in for the Microsoft Project interop assembly, used where Project cannot run.
// Task filters, shared by the running instance: "All Tasks" is built in; FilterEdit and plan files add more.
// A filter is a list of rows (field, test, value) joined by And/Or; a row with Parenthesis starts a new group.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.MSProject
{
    class Filter
    {
        /// <summary>
        /// Only All Tasks is built in here, unlike Project, which also ships filters such as
        /// Critical and Milestones. Applying those names throws in this stub unless FilterEdit or a
        /// plan file has defined them.
        /// </summary>
        static readonly List<Filter> All = new List<Filter> { new Filter { Name = "All Tasks", ShowSummaryTasks = true } };
        /// <summary>
        /// Only these eight tests are known in this stub. Project also offers is within and is not
        /// within, which raise an error here.
        /// </summary>
        static readonly string[][] Tests = {
            new[] { "equals", "=" }, new[] { "does not equal", "<>" }, new[] { "is greater than", ">" },
            new[] { "is greater than or equal to", ">=" }, new[] { "is less than", "<" }, new[] { "is less than or equal to", "<=" },
            new[] { "contains" }, new[] { "does not contain" } };

        class Row { internal string Field, Test, Operation; internal object Value; internal bool NewGroup; }
        string Name;
        internal bool ShowSummaryTasks;
        readonly List<Row> rows = new List<Row>();

        internal static Filter Find(string name) => All.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        internal static List<string> Names() => All.Select(f => f.Name).ToList();

        internal static void Edit(string name, bool create, bool overwrite, bool parenthesis, string newName, string field,
            string newField, string test, object value, string operation, bool? showSummaryTasks)
        {
            if (string.IsNullOrEmpty(name)) throw Application.Error("FilterEdit needs a filter name.");
            Filter f = Find(name);
            if (create)
            {
                if (f != null && !overwrite) throw Application.Error("The filter \"" + name + "\" already exists.");
                Filter fresh = new Filter { Name = name };
                if (f != null) All[All.IndexOf(f)] = fresh; else All.Add(fresh);
                f = fresh;
            }
            else if (f == null) throw Application.Error("The filter \"" + name + "\" does not exist.");

            if (!string.IsNullOrEmpty(field))
            {
                Row row = !create && !string.IsNullOrEmpty(newField)
                    ? f.rows.LastOrDefault(r => r.Field == FieldName(field)) ?? throw Application.Error("The filter \"" + name + "\" has no row on " + field + ".")
                    : new Row { NewGroup = parenthesis, Operation = string.IsNullOrEmpty(operation) ? "And" : operation };
                if (!f.rows.Contains(row)) f.rows.Add(row);
                if (!row.Operation.Equals("And", StringComparison.OrdinalIgnoreCase) && !row.Operation.Equals("Or", StringComparison.OrdinalIgnoreCase))
                    throw Application.Error("\"" + row.Operation + "\" is not And or Or.");
                row.Field = FieldName(string.IsNullOrEmpty(newField) ? field : newField);
                row.Test = Tests.FirstOrDefault(t => t.Contains((test ?? "").Trim().ToLowerInvariant()))?[0]
                    ?? throw Application.Error("\"" + test + "\" is not a filter test.");
                try { row.Value = PlanFile.Parse(Task.Kind(row.Field), value ?? "", Application.Active?.HoursPerDay ?? 8); }
                catch (FormatException e) { throw Application.Error("Filter value for " + row.Field + ": " + e.Message); }
            }
            if (!string.IsNullOrEmpty(newName)) f.Name = newName;
            if (showSummaryTasks.HasValue) f.ShowSummaryTasks = showSummaryTasks.Value;
        }

        static string FieldName(string field) =>
            Task.Fields.TryGetValue(field.Replace(" ", "").Replace("%", "Percent"), out var p) ? p.Name : throw Application.Error("\"" + field + "\" is not a task field.");

        internal bool Matches(Task t)
        {
            var groups = new List<(string operation, bool result)>();
            foreach (Row r in rows)
            {
                bool hit = Test(r, Task.Fields[r.Field].GetValue(t));
                if (groups.Count == 0 || r.NewGroup) groups.Add((r.Operation, hit));
                else groups[groups.Count - 1] = (groups[groups.Count - 1].operation, Join(groups[groups.Count - 1].result, r.Operation, hit));
            }
            return groups.Count == 0 || groups.Skip(1).Aggregate(groups[0].result, (all, g) => Join(all, g.operation, g.result));
        }

        static bool Join(bool a, string operation, bool b) => operation.Equals("Or", StringComparison.OrdinalIgnoreCase) ? a || b : a && b;

        static bool Test(Row r, object actual)
        {
            if (r.Test.Contains("contain"))
                return (Convert.ToString(actual).IndexOf(Convert.ToString(r.Value), StringComparison.OrdinalIgnoreCase) >= 0) == (r.Test == "contains");
            int? c = actual is string a && r.Value is string v ? string.Compare(a, v, StringComparison.OrdinalIgnoreCase)
                : actual is DateTime da && r.Value is DateTime dv ? da.CompareTo(dv)
                : actual is bool ba && r.Value is bool bv ? ba.CompareTo(bv)
                : actual is string || r.Value is string || actual is DateTime || r.Value is DateTime ? (int?)null   // "NA" against a date
                : Convert.ToDouble(actual).CompareTo(Convert.ToDouble(r.Value));
            switch (r.Test)
            {
                case "equals": return c == 0;
                case "does not equal": return c != 0;
                case "is greater than": return c > 0;
                case "is greater than or equal to": return c >= 0;
                case "is less than": return c < 0;
                default: return c <= 0;
            }
        }
    }
}
