// Stand-in for the Excel interop assembly, used where Office cannot run.
// The plain text form that Workbooks.Open reads and Workbook.SaveCopyAs/SaveAs write:
//   [<sheet name>]                  starts a sheet; sheets keep file order, the first is active after Open
//   <cell><TAB><value>              one line per cell, cell in A1 form (B12, AA3), e.g. "C4<TAB>{Name}"
//   <cell><TAB><value><TAB><link>   a cell with a hyperlink: <address>#<sub-address>, e.g. "#'Tasks'!A1"
// A value that reads as a number (invariant culture: 12, -0.5, 1E3) is a number, TRUE or FALSE a boolean,
// anything else text; a leading ' makes the rest text ('42 is the text 42). An empty value is an empty cell.
// In values and links \t \n \r \\ stand for TAB, LF, CR and a backslash. Empty lines are skipped; cell lines
// before the first sheet line go to a sheet named Sheet1. Formats are not written.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    static class PlainForm
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Regex CellLine = new Regex(@"^([A-Za-z]{1,3})([0-9]{1,7})\t(.*)$");

        public static void Read(Workbook book, string path)
        {
            Worksheet sheet = null;
            int lineNo = 0;
            foreach (var line in File.ReadAllLines(path))
            {
                lineNo++;
                if (line.Length == 0) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    sheet = book.Insert(book.sheets.Count, line.Substring(1, line.Length - 2));
                    continue;
                }
                var m = CellLine.Match(line);
                if (!m.Success) throw Com.Error(path + ":" + lineNo + ": expected [sheet name] or <cell><TAB><value>, found: " + line);
                if (sheet == null) sheet = book.Insert(0, "Sheet1");
                var fields = m.Groups[3].Value.Split('\t');
                int row = int.Parse(m.Groups[2].Value, Inv), column = ColumnNumber(m.Groups[1].Value);
                var cell = new Range(sheet, row, column, row, column);
                cell.Value2 = ParseValue(Unescape(fields[0]));
                if (fields.Length > 1 && fields[1].Length > 0)
                {
                    var link = Unescape(fields[1]);
                    int hash = link.IndexOf('#');
                    cell.Hyperlinks.Add(cell, hash < 0 ? link : link.Substring(0, hash), hash < 0 ? "" : link.Substring(hash + 1), null, null);
                }
            }
            if (book.sheets.Count == 0) book.Insert(0, "Sheet1");
            book.active = book.sheets[0];
        }

        public static void Write(Workbook book, string path)
        {
            var text = new StringBuilder();
            foreach (var sheet in book.sheets)
            {
                text.Append('[').Append(sheet.Name).Append("]\n");
                foreach (var k in sheet.cells.Where(k => k.Value.Value != null || k.Value.Link != null).OrderBy(k => k.Key.r).ThenBy(k => k.Key.c))
                {
                    text.Append(ColumnName(k.Key.c)).Append(k.Key.r.ToString(Inv)).Append('\t').Append(Escape(FormatValue(k.Value.Value)));
                    if (k.Value.Link is Link link) text.Append('\t').Append(Escape(link.Address + "#" + link.SubAddress));
                    text.Append('\n');
                }
            }
            File.WriteAllText(path, text.ToString());
        }

        static object ParseValue(string s)
        {
            if (s.StartsWith("'")) return s.Substring(1);
            if (double.TryParse(s, NumberStyles.Float, Inv, out var d) && !double.IsNaN(d) && !double.IsInfinity(d)) return d;
            if (s == "TRUE" || s == "FALSE") return s == "TRUE";
            return s;
        }

        static string FormatValue(object v)
        {
            switch (v)
            {
                case null: return "";
                case double d: return d.ToString("R", Inv);
                case bool b: return b ? "TRUE" : "FALSE";
                default:
                    var s = v.ToString();
                    return ParseValue(s) is string same && same == s ? s : "'" + s;
            }
        }

        static int ColumnNumber(string letters)
        {
            int n = letters.ToUpperInvariant().Aggregate(0, (acc, ch) => acc * 26 + ch - 'A' + 1);
            if (n > Range.MaxColumns) throw Com.Error("Column " + letters + " is outside the sheet.");
            return n;
        }

        static string ColumnName(int n)
        {
            var name = "";
            for (; n > 0; n = (n - 1) / 26) name = (char)('A' + (n - 1) % 26) + name;
            return name;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char e = s[++i];
                sb.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
            }
            return sb.ToString();
        }
    }
}
