// Stand-in for the Word interop assembly, used where Office cannot run.
// Ranges, tables, bookmarks and hyperlinks. A Range is a point in a paragraph, a table cell or a whole table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        readonly Document doc;
        internal readonly Para para;
        internal readonly int pos;
        internal readonly Cell cell;
        internal readonly Table table;

        internal Range(Document doc, Para para, int pos) { this.doc = doc; this.para = para; this.pos = pos; }
        internal Range(Document doc, Cell cell) { this.doc = doc; this.cell = cell; }
        internal Range(Document doc, Table table) { this.doc = doc; this.table = table; }

        /// <summary>A cell's text (paragraphs inside it separated by CR); a table's rows joined by CR with cells
        /// separated by TAB; "" at a point. Setting replaces a cell's content or inserts at a point.</summary>
        public string Text
        {
            get => cell != null ? Runs.Plain(cell.runs)
                : table != null ? string.Join("\r", table.rows.Select(r => string.Join("\t", r.cells.Select(c => Runs.Plain(c.runs)))))
                : "";
            set
            {
                if (cell != null) cell.runs = new List<Run> { new Run(value ?? "", null) };
                else if (table != null) throw new NotSupportedException("Replacing a whole table with text is not modelled.");
                else doc.InsertText(para, pos, value ?? "", null);
            }
        }

        /// <summary>Inserts a page break at a point in a paragraph.</summary>
        public void InsertBreak(ref object Type)
        {
            if (Com.Given(Type) && Com.Int(Type) != (int)WdBreakType.wdPageBreak) throw new NotSupportedException("Only page breaks are modelled.");
            if (para == null) throw new NotSupportedException("A break can only be inserted in a paragraph.");
            doc.InsertBlock(para, pos, new PageBreak());
        }
    }

    public class Tables
    {
        readonly Document doc;
        internal Tables(Document doc) { this.doc = doc; }

        /// <summary>An empty table of NumRows x NumColumns at a point in a paragraph; the paragraph is split around it.</summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            if (Range.para == null) throw new NotSupportedException("Tables can only be added in a paragraph.");
            if (NumRows < 1 || NumColumns < 1) throw Com.Error("A table needs at least one row and one column.");
            var table = new Table(doc, NumRows, NumColumns);
            doc.InsertBlock(Range.para, Range.pos, table);
            return table;
        }
    }

    public class Table
    {
        internal readonly Document doc;
        internal readonly List<Row> rows = new List<Row>();
        internal WdTableFormat? format;

        internal Table(Document doc, int rowCount, int columnCount)
        {
            this.doc = doc;
            for (int r = 0; r < rowCount; r++) rows.Add(new Row(this, columnCount));
        }

        public Rows Rows => new Rows(this);
        public Range Range => new Range(doc, this);

        /// <summary>Stores the format; the Apply flags and AutoFit are accepted and ignored.</summary>
        public void AutoFormat(ref object Format, ref object ApplyBorders, ref object ApplyShading, ref object ApplyFont,
            ref object ApplyColor, ref object ApplyHeadingRows, ref object ApplyLastRow, ref object ApplyFirstColumn,
            ref object ApplyLastColumn, ref object AutoFit)
        {
            if (Com.Given(Format)) format = (WdTableFormat)Com.Int(Format);
        }
    }

    public class Rows
    {
        readonly Table table;
        internal Rows(Table table) { this.table = table; }
        public Row this[int Index] => Index >= 1 && Index <= table.rows.Count ? table.rows[Index - 1] : throw Com.Error("The table has no row " + Index + ".");
    }

    public class Row
    {
        internal readonly Table table;
        internal readonly List<Cell> cells = new List<Cell>();
        internal Row(Table table, int columnCount)
        {
            this.table = table;
            for (int c = 0; c < columnCount; c++) cells.Add(new Cell(this));
        }
        public Cells Cells => new Cells(this);
    }

    public class Cells
    {
        readonly Row row;
        internal Cells(Row row) { this.row = row; }
        public Cell this[int Index] => Index >= 1 && Index <= row.cells.Count ? row.cells[Index - 1] : throw Com.Error("The row has no cell " + Index + ".");
    }

    public class Cell
    {
        internal readonly Row row;
        internal List<Run> runs = new List<Run>();
        internal Cell(Row row) { this.row = row; }

        public Range Range => new Range(row.table.doc, this);

        /// <summary>Merges the cells from this one to MergeTo (same row) into the leftmost; non-empty contents are joined by CR.</summary>
        public void Merge(Cell MergeTo)
        {
            if (MergeTo.row != row) throw new NotSupportedException("Only cells of one row can be merged.");
            int a = row.cells.IndexOf(this), b = row.cells.IndexOf(MergeTo);
            if (a < 0 || b < 0) throw Com.Error("The cell is no longer part of the table.");
            int first = Math.Min(a, b), count = Math.Abs(a - b) + 1;
            var merged = new List<Run>();
            foreach (var part in row.cells.GetRange(first, count).Where(c => Runs.Plain(c.runs).Length > 0))
            {
                if (merged.Count > 0) merged.Add(new Run("\r", null));
                merged.AddRange(part.runs);
            }
            row.cells[first].runs = merged;
            row.cells.RemoveRange(first + 1, count - 1);
        }
    }

    public class Bookmarks
    {
        readonly Document doc;
        internal Bookmarks(Document doc) { this.doc = doc; }

        /// <summary>Marks the paragraph or table Range lies in; a bookmark of the same name (any case) is replaced.</summary>
        public void Add(string Name, ref object Range)
        {
            if (string.IsNullOrEmpty(Name) || Name.Any(char.IsWhiteSpace) || Name.Length > 40) throw Com.Error("'" + Name + "' is not a valid bookmark name.");
            var range = Range as Range ?? throw Com.Error("Range must be a Range.");
            object block = range.table ?? range.cell?.row.table ?? (object)range.para;
            doc.Check(block);
            doc.bookmarks.RemoveAll(b => string.Equals(b.Key, Name, StringComparison.OrdinalIgnoreCase));
            doc.bookmarks.Add(new KeyValuePair<string, object>(Name, block));
        }
    }

    public class Hyperlinks
    {
        readonly Document doc;
        internal Hyperlinks(Document doc) { this.doc = doc; }

        /// <summary>On a cell, the cell's content becomes the link (TextToDisplay, else its text); at a point, the
        /// link text is inserted there. The text defaults to the address, else the sub-address.</summary>
        public Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target)
        {
            var anchor = Anchor as Range ?? throw Com.Error("Anchor must be a Range.");
            var link = new Hyperlink(Com.Given(Address) ? Address.ToString() : "", Com.Given(SubAddress) ? SubAddress.ToString() : "");
            string text = Com.Given(TextToDisplay) ? TextToDisplay.ToString() : "";
            if (text.Length == 0 && anchor.cell != null) text = Runs.Plain(anchor.cell.runs);
            if (text.Length == 0) text = link.address.Length > 0 ? link.address : link.subAddress;
            if (anchor.cell != null) anchor.cell.runs = new List<Run> { new Run(text, link) };
            else if (anchor.para != null) doc.InsertText(anchor.para, anchor.pos, text, link);
            else throw new NotSupportedException("A hyperlink cannot be anchored on a whole table.");
            return link;
        }
    }

    public class Hyperlink
    {
        internal readonly string address, subAddress;
        internal Hyperlink(string address, string subAddress) { this.address = address; this.subAddress = subAddress; }
    }

    sealed class Para
    {
        public List<Run> Runs = new List<Run>();
        public int Length => Word.Runs.Plain(Runs).Length;
    }

    sealed class Run
    {
        public string Text;
        public readonly Hyperlink Link;
        public Run(string text, Hyperlink link) { Text = text; Link = link; }
    }

    /// <summary>Text as runs of plain or linked text.</summary>
    static class Runs
    {
        public static string Plain(List<Run> runs) => string.Concat(runs.Select(r => r.Text));

        /// <summary>Cuts the runs at pos and returns the part after it.</summary>
        public static List<Run> SplitOff(List<Run> runs, int pos)
        {
            int i = 0, at = 0;
            while (i < runs.Count && at + runs[i].Text.Length <= pos) at += runs[i++].Text.Length;
            var tail = new List<Run>();
            if (i < runs.Count && pos > at)
            {
                tail.Add(new Run(runs[i].Text.Substring(pos - at), runs[i].Link));
                runs[i].Text = runs[i].Text.Substring(0, pos - at);
                i++;
            }
            tail.AddRange(runs.Skip(i));
            runs.RemoveRange(i, runs.Count - i);
            return tail;
        }

        public static void Insert(List<Run> runs, int pos, string text, Hyperlink link)
        {
            var tail = SplitOff(runs, pos);
            runs.Add(new Run(text, link));
            runs.AddRange(tail);
            runs.RemoveAll(r => r.Text.Length == 0);
            for (int i = runs.Count - 1; i > 0; i--)
                if (runs[i].Link == runs[i - 1].Link)
                {
                    runs[i - 1].Text += runs[i].Text;
                    runs.RemoveAt(i);
                }
        }
    }
}
