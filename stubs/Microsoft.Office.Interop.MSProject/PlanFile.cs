// Stand-in for the Microsoft Project interop assembly, used where Project cannot run.
// The plain plan file FileOpen reads (UTF-8, tab-separated; empty lines and lines starting with # are skipped):
//   Project.<Member><TAB><value>       Name, StatusDate, HoursPerDay, Start, Finish, ReadOnly (before the header)
//   Filter<TAB><name><TAB><field><TAB><test><TAB><value>[<TAB>And|Or]   a saved filter; repeat the name for more rows
//   <header>                           Task member names, e.g. ID  Name  Duration  Start  Finish  Predecessors
//   <one line per task>                an empty cell leaves the field unset
// Values: dates yyyy-MM-dd HH:mm (or yyyy-MM-dd) or NA; Yes/No fields True/False; durations, slack and
// variances in minutes (or with a unit: 5d, 2 days, 4h, 1w); numbers with a dot. ID gives the row (IDs
// must increase; a gap is a blank row); UniqueID defaults to ID. Predecessors: IDs in Project's text form,
// 3FS+2 days,5,7SS-4 hrs (or UniqueIDPredecessors with unique IDs); Successors and the other link texts are derived.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.MSProject
{
    static class PlanFile
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] Derived = { "Successors", "UniqueIDSuccessors", "WBSPredecessors", "WBSSuccessors" };
        static readonly string[] DateForms = { "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm", "yyyy-MM-ddTHH:mm:ss" };
        static readonly string[][] Constraints = {
            new[] { "As Soon As Possible", "ASAP" }, new[] { "As Late As Possible", "ALAP" }, new[] { "Must Start On", "MSO" },
            new[] { "Must Finish On", "MFO" }, new[] { "Start No Earlier Than", "SNET" }, new[] { "Start No Later Than", "SNLT" },
            new[] { "Finish No Earlier Than", "FNET" }, new[] { "Finish No Later Than", "FNLT" } };
        // unit as Project writes it, its spellings, and its length: fixed minutes plus working days of HoursPerDay hours
        static readonly (string unit, string[] spellings, double minutes, double workdays)[] Units = {
            ("min", new[] { "m", "min", "mins", "minute", "minutes" }, 1, 0), ("hr", new[] { "h", "hr", "hrs", "hour", "hours" }, 60, 0),
            ("day", new[] { "d", "day", "days", "dy", "dys" }, 0, 1), ("wk", new[] { "w", "wk", "wks", "week", "weeks" }, 0, 5),
            ("mon", new[] { "mo", "mon", "mons", "month", "months" }, 0, 20), ("emin", new[] { "em", "emin", "emins" }, 1, 0),
            ("ehr", new[] { "eh", "ehr", "ehrs" }, 60, 0), ("eday", new[] { "ed", "eday", "edays" }, 1440, 0),
            ("ewk", new[] { "ew", "ewk", "ewks" }, 10080, 0), ("%", new[] { "%" }, double.NaN, 0) };

        internal static Project Read(string path, string openedAs)
        {
            var p = new Project { Name = Path.GetFileName(path), FullName = path, OpenedAs = openedAs, Stamp = File.GetLastWriteTimeUtc(path) };
            var links = new List<(Task task, string text, bool unique)>();
            var filters = new List<string[]>();
            string[] header = null;
            int lineNo = 0, lastId = 0;
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    lineNo++;
                    if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                    string[] c = line.Split('\t');
                    if (header == null && c[0].StartsWith("Project.")) SetProject(p, c[0].Substring(8), c.Length > 1 ? c[1].Trim() : "");
                    else if (header == null && c[0] == "Filter") filters.Add(c);
                    else if (header == null) header = c.Select(Header).ToArray();
                    else lastId = ReadTask(p, header, c, lastId, links);
                }
                lineNo = 0;
                if (p.Rows.Where(t => t != null).GroupBy(t => t.UniqueID).FirstOrDefault(g => g.Count() > 1) is var dup && dup != null)
                    throw new FormatException("UniqueID " + dup.Key + " is used twice.");
                foreach (var (task, text, unique) in links)
                    foreach (string token in text.Split(',').Where(s => s.Trim() != ""))
                        p.Links.Add(ReadLink(p, task, token.Trim(), unique));
                foreach (string[] f in filters)
                {
                    if (f.Length < 5) throw new FormatException("A Filter line needs a name, a field, a test and a value.");
                    bool first = filters.First(g => g[1] == f[1]) == f;
                    Filter.Edit(f[1], first, true, false, null, f[2], null, f[3], f[4], f.Length > 5 ? f[5] : "And", false);
                }
            }
            catch (Exception e)
            {
                throw Application.Error(path + (lineNo > 0 ? " line " + lineNo : "") + ": " + e.Message);
            }
            p.Selected = p.Rows.Where(t => t != null).Take(1).ToList();
            return p;
        }

        static string Header(string name)
        {
            name = name.Trim();
            if (Derived.Contains(name, StringComparer.OrdinalIgnoreCase)) throw new FormatException(name + " is derived from Predecessors.");
            if (!Task.Fields.TryGetValue(name, out var prop)) throw new FormatException("\"" + name + "\" is not a Task field.");
            return prop.Name;
        }

        static void SetProject(Project p, string member, string v)
        {
            switch (member)
            {
                case "Name": p.Name = v; break;
                case "StatusDate": p.StatusDate = Parse('D', v, 0); break;
                case "HoursPerDay": p.HoursPerDay = (double)Parse('N', v, 0); break;
                case "Start": p.Start = Parse('D', v, 0) as DateTime? ?? throw new FormatException("Project.Start needs a date."); break;
                case "Finish": p.Finish = Parse('D', v, 0) as DateTime? ?? throw new FormatException("Project.Finish needs a date."); break;
                case "ReadOnly": p.ReadOnly = (bool)Parse('B', v, 0); break;
                default: throw new FormatException("Project." + member + " cannot be set from the file.");
            }
        }

        static int ReadTask(Project p, string[] header, string[] cells, int lastId, List<(Task, string, bool)> links)
        {
            if (cells.Length > header.Length) throw new FormatException("The line has more cells than the header.");
            var t = new Task(p);
            int id = lastId + 1;
            for (int i = 0; i < cells.Length; i++)
            {
                string h = header[i], v = cells[i].Trim();
                if (v == "") continue;
                if (h == "ID") id = (int)Parse('I', v, 0);
                else if (h == "Predecessors") links.Add((t, v, false));
                else if (h == "UniqueIDPredecessors") { if (!header.Contains("Predecessors")) links.Add((t, v, true)); }
                else t.F[h] = Parse(Task.Kind(h), v, p.HoursPerDay);
            }
            if (id <= lastId) throw new FormatException("ID " + id + " does not follow ID " + lastId + ".");
            while (p.Rows.Count < id - 1) p.Rows.Add(null);
            p.Rows.Add(t);
            if (!t.F.ContainsKey("UniqueID")) t.F["UniqueID"] = id;
            return id;
        }

        static Link ReadLink(Project p, Task succ, string token, bool unique)
        {
            if (token.Contains("\\")) return new Link { Succ = succ, Raw = token };   // a link to another file
            Match m = Regex.Match(token, @"^(\d+)\s*(FS|SS|FF|SF)?\s*(?:([+-])\s*(\d+(?:\.\d+)?)\s*([a-z%]*))?$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new FormatException("\"" + token + "\" is not a predecessor.");
            int key = int.Parse(m.Groups[1].Value, Inv);
            Task pred = unique ? p.Rows.FirstOrDefault(t => t != null && t.UniqueID == key) : key <= p.Rows.Count ? p.Rows[key - 1] : null;
            if (pred == null) throw new FormatException("Task " + succ.ID + " names predecessor " + key + ", which does not exist.");
            var link = new Link { Pred = pred, Succ = succ, Type = m.Groups[2].Success ? m.Groups[2].Value.ToUpperInvariant() : "FS" };
            double n = m.Groups[4].Success ? double.Parse(m.Groups[4].Value, Inv) : 0;
            if (n != 0)
            {
                string unit = Unit(m.Groups[5].Value == "" ? "d" : m.Groups[5].Value).unit;
                link.Lag = m.Groups[3].Value + n.ToString("0.##", Inv) + (unit == "%" ? "%" : " " + unit + (n == 1 ? "" : "s"));
            }
            return link;
        }

        static (string unit, string[] spellings, double minutes, double workdays) Unit(string spelled) =>
            Units.FirstOrDefault(u => u.spellings.Contains(spelled.ToLowerInvariant()) || u.unit == spelled.ToLowerInvariant()) is var u && u.unit != null
                ? u : throw new FormatException("\"" + spelled + "\" is not a duration unit.");

        /// <summary>A value as automation returns it for a field of the given kind (see Task.Kind).</summary>
        internal static object Parse(char kind, object value, double hoursPerDay)
        {
            string s = value as string;
            switch (kind)
            {
                case 'S': return Application.Str(value) ?? "";
                case 'B': return Application.Bool(value, false);
                case 'I': return s == null ? Convert.ToInt32(value) : int.Parse(s.Trim(), Inv);
                case 'N': return s == null ? Convert.ToDouble(value) : double.Parse(s.Trim(), Inv);
                case 'M':
                    if (s == null) return (int)Math.Round(Convert.ToDouble(value));
                    Match m = Regex.Match(s.Trim(), @"^(-?\d+(?:\.\d+)?)\s*([a-z]*)$", RegexOptions.IgnoreCase);
                    if (!m.Success) throw new FormatException("\"" + s + "\" is not a duration.");
                    var u = m.Groups[2].Value == "" ? ("min", null, 1, 0) : Unit(m.Groups[2].Value);
                    double per = u.minutes + u.workdays * hoursPerDay * 60;
                    if (double.IsNaN(per)) throw new FormatException("\"" + s + "\" is not a duration.");
                    return (int)Math.Round(double.Parse(m.Groups[1].Value, Inv) * per);
                case 'C':
                    if (s == null) return Convert.ToInt32(value);
                    string k = s.Replace(" ", "").ToUpperInvariant();
                    int at = Array.FindIndex(Constraints, c => c.Any(n => n.Replace(" ", "").ToUpperInvariant() == k || "PJ" + n.ToUpperInvariant() == k));
                    return at >= 0 ? at : int.TryParse(k, out int number) ? number : throw new FormatException("\"" + s + "\" is not a constraint type.");
                default:
                    if (value is DateTime) return value;
                    if (s == null || s.Trim() == "" || s.Trim() == "NA") return "NA";
                    return DateTime.ParseExact(s.Trim(), DateForms, Inv, DateTimeStyles.None);
            }
        }

        /// <summary>The finish of work of the given minutes from start: whole working days (Monday to Friday) of HoursPerDay hours, then the rest.</summary>
        internal static DateTime AddWorkdays(DateTime start, int minutes, double hoursPerDay)
        {
            double perDay = Math.Max(hoursPerDay, 0.01) * 60;
            DateTime d = start;
            for (int i = 0; i < (int)(Math.Max(minutes, 0) / perDay); i++)
                do d = d.AddDays(1); while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday);
            return d.AddMinutes(Math.Max(minutes, 0) % perDay);
        }

        /// <summary>The whole working days (of HoursPerDay hours, counted as AddWorkdays counts them) from one time to
        /// another, in minutes; negative when it lies before. A rest shorter than a day (such as a night) is not counted.</summary>
        internal static int WorkMinutes(DateTime from, DateTime to, double hoursPerDay)
        {
            if (to < from) return -WorkMinutes(to, from, hoursPerDay);
            int day = (int)Math.Round(Math.Max(hoursPerDay, 0.01) * 60), minutes = 0;
            for (DateTime next; (next = AddWorkdays(from, day, hoursPerDay)) <= to; from = next)
                minutes += day;
            return minutes;
        }
    }
}
