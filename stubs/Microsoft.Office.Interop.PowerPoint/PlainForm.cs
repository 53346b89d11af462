// Stand-in for the PowerPoint interop assembly, used where Office cannot run.
// The plain text form that Presentations.Open reads and Presentation.SaveAs writes:
//   [Presentation] SlideHeight=540                     optional, before the first slide
//   [Slide]                                            starts a slide
//   [Shape <name>] Left=36 Top=108 Width=648           a text shape; its text is the following lines joined by CR
//   [Table <name>] Left=36 Top=108 Width=648 RowHeight=20
//   <cell><TAB><cell>...                               one line per table row
// Keys after the closing bracket are optional (ColumnWidths=a,b,.. and RowHeights=a,b,.. also work for tables).
// Empty lines are skipped. In text, \t \n \r \\ stand for TAB, LF, CR and a backslash, \e for nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.PowerPoint
{
    static class PlainForm
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Read(Presentation p, string path)
        {
            Slide slide = null;
            string kind = null, name = null;
            Dictionary<string, string> keys = null, shapeKeys = null;
            var body = new List<string>();
            int lineNo = 0;

            void Flush()
            {
                if (kind == null) return;
                float Key(string k, float d) => shapeKeys.TryGetValue(k, out var v) ? float.Parse(v, Inv) : d;
                float left = Key("Left", Shapes.DefaultLeft), top = Key("Top", Shapes.DefaultTop), width = Key("Width", Shapes.DefaultWidth);
                if (kind == "Shape")
                    slide.Shapes.AddText(name, left, top, width, string.Join("\r", body.Select(Unescape)));
                else
                {
                    var rows = body.Select(l => l.Split('\t').Select(Unescape).ToArray()).ToList();
                    float[] widths = List("ColumnWidths"), heights = List("RowHeights");
                    int cols = Math.Max(rows.Count == 0 ? 0 : rows.Max(r => r.Length), widths?.Length ?? 0);
                    var shape = slide.Shapes.AddTable(rows.Count, cols, left, top, widths?.Sum() ?? width, 0);
                    shape.Name = name;
                    var t = shape.table;
                    for (int r = 0; r < rows.Count; r++)
                    {
                        t.rows[r].Height = heights != null && r < heights.Length ? heights[r] : Key("RowHeight", Shapes.DefaultRowHeight);
                        for (int c = 0; c < rows[r].Length; c++) t.rows[r].cells[c].Shape.textFrame.Text = rows[r][c];
                    }
                    for (int c = 0; widths != null && c < cols && c < widths.Length; c++) t.columns[c].Width = widths[c];
                }
                kind = null;
                body.Clear();
            }

            float[] List(string k) => shapeKeys.TryGetValue(k, out var v) ? v.Split(',').Select(x => float.Parse(x, Inv)).ToArray() : null;

            foreach (var raw in File.ReadAllLines(path))
            {
                lineNo++;
                string line = raw.TrimEnd('\r');
                int close = line.LastIndexOf(']');
                string head = line.StartsWith("[") && close > 0 ? line.Substring(1, close - 1) : "";
                bool isShape = head.StartsWith("Shape ") || head.StartsWith("Table ");
                if (head == "Presentation" || head == "Slide" || isShape)
                    keys = line.Substring(close + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(kv => kv.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2)
                        .ToDictionary(kv => kv[0], kv => kv[1], StringComparer.OrdinalIgnoreCase);
                if (head == "Presentation")
                {
                    if (keys.TryGetValue("SlideHeight", out var h)) p.PageSetup.SlideHeight = float.Parse(h, Inv);
                }
                else if (head == "Slide")
                {
                    Flush();
                    slide = p.Slides.Add(p.Slides.Count + 1, PpSlideLayout.ppLayoutBlank);
                }
                else if (isShape)
                {
                    Flush();
                    if (slide == null) throw new InvalidDataException(path + ":" + lineNo + ": shape before the first [Slide]");
                    kind = head.Substring(0, 5);
                    shapeKeys = keys;
                    name = head.Substring(6);
                }
                else if (line.Length > 0)
                {
                    if (kind == null) throw new InvalidDataException(path + ":" + lineNo + ": text outside a [Shape] or [Table]");
                    body.Add(line);
                }
            }
            Flush();
        }

        /// <summary>
        /// Only the slide height, the shape names, positions, widths, text and table sizes are
        /// written, so shape heights, fonts and other formatting are lost on save, unlike
        /// PowerPoint's SaveAs.
        /// </summary>
        public static void Write(Presentation p, string path)
        {
            string F(float f) => f.ToString(Inv);
            var lines = new List<string> { "[Presentation] SlideHeight=" + F(p.PageSetup.SlideHeight) };
            foreach (Slide slide in p.Slides)
            {
                lines.Add("[Slide]");
                foreach (Shape s in slide.Shapes)
                {
                    string at = " Left=" + F(s.Left) + " Top=" + F(s.Top);
                    if (s.table == null)
                    {
                        lines.Add("[Shape " + s.Name + "]" + at + " Width=" + F(s.Width));
                        if (s.textFrame.Text.Length > 0) lines.Add(Escape(s.textFrame.Text));
                        continue;
                    }
                    var t = s.table;
                    lines.Add("[Table " + s.Name + "]" + at
                        + " ColumnWidths=" + string.Join(",", t.columns.Select(c => F(c.Width)))
                        + " RowHeights=" + string.Join(",", t.rows.Select(r => F(r.Height))));
                    foreach (var row in t.rows)
                    {
                        string l = string.Join("\t", row.cells.Select(c => Escape(c.Shape.textFrame.Text)));
                        lines.Add(l.Length > 0 ? l : @"\e");
                    }
                }
            }
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        static string Escape(string s) =>
            s.Replace(@"\", @"\\").Replace("\t", @"\t").Replace("\n", @"\n").Replace("\r", @"\r");

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char n = i + 1 < s.Length ? s[i + 1] : '\0';
                if (s[i] != '\\' || n == '\0' || "tnr\\e".IndexOf(n) < 0) { sb.Append(s[i]); continue; }
                i++;
                if (n == 't') sb.Append('\t');
                else if (n == 'n') sb.Append('\n');
                else if (n == 'r') sb.Append('\r');
                else if (n == '\\') sb.Append('\\');
            }
            return sb.ToString();
        }
    }
}
