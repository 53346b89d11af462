// Stand-in for the Word interop assembly, used where Office cannot run.
// The plain text form that Documents.Open/Add read and Document.SaveAs/Close write, one line per paragraph:
//   <text>                          a paragraph; an empty line is an empty paragraph
//   [PageBreak]                     a manual page break
//   [Bookmark <name>]               a bookmark on the paragraph or table that follows
//   [Table] or [Table <format>]     starts a table (<format>: a WdTableFormat name such as wdTableFormatGrid1);
//   <cell><TAB><cell>...            each following line is one row, cells separated by TAB (rows may differ in length)
//   [/Table]                        ends the table
// In text, [[<text>|<target>]] is a hyperlink; <target> is <address>, <address>#<sub-address> or #<sub-address>.
// \t \n \r \\ \[ \] \| stand for TAB, LF, CR (a new paragraph inside a cell), backslash, brackets and bar;
// SaveAs escapes [ everywhere and ] | only inside links. Any other line starting with [ is a paragraph.
// A document always ends with a paragraph: EndKey/TypeText continue the last line of the file, so end a
// template with an empty line to have typed text start a new paragraph.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    static class PlainForm
    {
        public static Document Read(Document doc, string path)
        {
            doc.blocks.Clear();
            doc.bookmarks.Clear();
            var pending = new List<string>();
            Table table = null;
            int lineNo = 0;

            void Add(object block)
            {
                doc.blocks.Add(block);
                foreach (var name in pending) doc.bookmarks.Add(new KeyValuePair<string, object>(name, block));
                pending.Clear();
            }

            foreach (var line in File.ReadAllLines(path))
            {
                lineNo++;
                if (table != null)
                {
                    if (line == "[/Table]") { table = null; continue; }
                    var row = new Row(table, 0);
                    foreach (var cell in line.Split('\t')) row.cells.Add(new Cell(row) { runs = ReadText(cell, path, lineNo) });
                    table.rows.Add(row);
                }
                else if (line == "[PageBreak]") Add(new PageBreak());
                else if (line.StartsWith("[Bookmark ") && line.EndsWith("]")) pending.Add(line.Substring(10, line.Length - 11));
                else if (line == "[Table]" || line.StartsWith("[Table ") && line.EndsWith("]"))
                {
                    table = new Table(doc, 0, 0);
                    if (line != "[Table]")
                    {
                        if (!Enum.TryParse(line.Substring(7, line.Length - 8), out WdTableFormat format))
                            throw Com.Error(path + ":" + lineNo + ": unknown table format in " + line);
                        table.format = format;
                    }
                    Add(table);
                }
                else Add(new Para { Runs = ReadText(line, path, lineNo) });
            }
            if (table != null) throw Com.Error(path + ": [Table] without [/Table]");
            if (doc.blocks.Count == 0 || !(doc.blocks.Last() is Para) || pending.Count > 0) Add(new Para());
            doc.Reset();
            return doc;
        }

        public static void Write(Document doc, string path)
        {
            var text = new StringBuilder();
            foreach (var block in doc.blocks)
            {
                foreach (var b in doc.bookmarks.Where(b => b.Value == block)) text.Append("[Bookmark ").Append(b.Key).Append("]\n");
                if (block is Para p) text.Append(WriteText(p.Runs)).Append('\n');
                else if (block is PageBreak) text.Append("[PageBreak]\n");
                else if (block is Table t)
                {
                    text.Append(t.format == null ? "[Table]\n" : "[Table " + t.format + "]\n");
                    foreach (var row in t.rows) text.Append(string.Join("\t", row.cells.Select(c => WriteText(c.runs)))).Append('\n');
                    text.Append("[/Table]\n");
                }
            }
            File.WriteAllText(path, text.ToString());
        }

        static string WriteText(List<Run> runs) => string.Concat(runs.Select(r => r.Link == null ? Escape(r.Text, false)
            : "[[" + Escape(r.Text, true) + "|" + Escape(r.Link.address + (r.Link.subAddress.Length > 0 ? "#" + r.Link.subAddress : ""), true) + "]]"));

        static string Escape(string s, bool inLink)
        {
            s = s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r").Replace("[", "\\[");
            return inLink ? s.Replace("]", "\\]").Replace("|", "\\|") : s;
        }

        /// <summary>Unescapes a paragraph or cell and turns [[text|target]] into linked runs.</summary>
        static List<Run> ReadText(string s, string path, int lineNo)
        {
            var runs = new List<Run>();
            var sb = new StringBuilder();
            string linkText = null;
            int state = 0;   // 0 plain text, 1 link text, 2 link target
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                bool pair = i + 1 < s.Length && s[i + 1] == ch;
                if (ch == '\\' && i + 1 < s.Length)
                {
                    char e = s[++i];
                    sb.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
                }
                else if (state == 0 && ch == '[' && pair)
                {
                    Runs.Insert(runs, Runs.Plain(runs).Length, sb.ToString(), null);
                    sb.Clear();
                    state = 1;
                    i++;
                }
                else if (state == 1 && ch == '|')
                {
                    linkText = sb.ToString();
                    sb.Clear();
                    state = 2;
                }
                else if (state == 2 && ch == ']' && pair)
                {
                    var target = sb.ToString();
                    int hash = target.IndexOf('#');
                    runs.Add(new Run(linkText, new Hyperlink(hash < 0 ? target : target.Substring(0, hash), hash < 0 ? "" : target.Substring(hash + 1))));
                    sb.Clear();
                    state = 0;
                    i++;
                }
                else sb.Append(ch);
            }
            if (state != 0) throw Com.Error(path + ":" + lineNo + ": unclosed [[text|target]]");
            Runs.Insert(runs, Runs.Plain(runs).Length, sb.ToString(), null);
            return runs;
        }
    }
}
