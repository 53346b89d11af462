// Stand-in for the Excel interop assembly, used where Office cannot run.
// Ranges are rectangles of a sheet's cells; formats (Interior, Font, Borders) are only stored.
// Whole-row and whole-column ranges are walked only as far as the sheet's last used row and column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Range : IEnumerable
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        internal const double StandardWidth = 8.43;
        internal readonly Worksheet sheet;
        internal readonly int r1, c1, r2, c2;

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2)
        {
            if (r1 < 1 || c1 < 1 || r2 > MaxRows || c2 > MaxColumns || r1 > r2 || c1 > c2)
                throw Com.Error("The range lies outside the sheet.");
            this.sheet = sheet; this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2;
        }

        bool Single => r1 == r2 && c1 == c2;
        bool WholeColumns => r1 == 1 && r2 == MaxRows;
        bool WholeRows => c1 == 1 && c2 == MaxColumns;

        /// <summary>The cell at (RowIndex, ColumnIndex) counted from this range's top-left cell (1, 1).</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get { int r = r1 + Com.Int(RowIndex) - 1, c = c1 + Com.Int(ColumnIndex) - 1; return new Range(sheet, r, c, r, c); }
        }

        public Range Cells => this;
        public Range EntireRow => new Range(sheet, r1, 1, r2, MaxColumns);
        public Range EntireColumn => new Range(sheet, 1, c1, MaxRows, c2);
        public int Row => r1;
        public int Column => c1;
        public Interior Interior => new Interior(this);
        public Font Font => new Font(this);
        public Borders Borders => new Borders(this);
        public Hyperlinks Hyperlinks => new Hyperlinks(sheet);

        /// <summary>One cell: its value (string, double or bool; null when empty). Several: a 1-based object[,].
        /// Setting a number stores a double; null or "" empties the cell; an object[,] fills cell by cell.</summary>
        public object Value2
        {
            get
            {
                if (Single) return Get(r1, c1)?.Value;
                var (rows, cols) = Extent();
                var values = Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
                foreach (var (r, c) in Positions()) values.SetValue(Get(r, c)?.Value, r - r1 + 1, c - c1 + 1);
                return values;
            }
            set
            {
                var array = value as Array;
                foreach (var (r, c) in Positions())
                {
                    object v = value;
                    if (array != null && array.Rank == 2)
                    {
                        int i = array.GetLowerBound(0) + r - r1, j = array.GetLowerBound(1) + c - c1;
                        // Cells beyond a smaller array are left as they were, whereas Excel fills
                        // them with #N/A.
                        if (i > array.GetUpperBound(0) || j > array.GetUpperBound(1)) continue;
                        v = array.GetValue(i, j);
                    }
                    SetValue(r, c, v);
                }
            }
        }

        /// <summary>Width in characters of the first column; setting applies to every column of the range.</summary>
        public object ColumnWidth
        {
            // Only the first column's width is read. Excel gives null when the columns of the
            // range differ in width.
            get => sheet.widths.TryGetValue(c1, out var w) ? w : StandardWidth;
            set
            {
                if (value == null) throw Com.Error("ColumnWidth needs a number.");
                double width = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                for (int c = c1; c <= LastColumn(); c++) sheet.widths[c] = width;
            }
        }

        /// <summary>Whole columns get the width of their longest cell text; whole rows are accepted (row heights are not modelled).</summary>
        public object AutoFit()
        {
            if (!WholeColumns && !WholeRows) throw Com.Error("AutoFit needs whole rows or columns.");
            if (WholeColumns)
                for (int c = c1; c <= LastColumn(); c++)
                {
                    var texts = sheet.cells.Where(k => k.Key.c == c && k.Value.Value != null).Select(k => Convert.ToString(k.Value.Value)).ToList();
                    if (texts.Count == 0) sheet.widths.Remove(c);
                    else sheet.widths[c] = texts.Max(t => t.Length) + 1;
                }
            return true;
        }

        /// <summary>Copies values, formats and links to Destination, or to the session clipboard when it is missing.</summary>
        public object Copy(object Destination)
        {
            var clip = new Clip
            {
                Rows = r2 - r1 + 1,
                Columns = c2 - c1 + 1,
                Cells = sheet.cells.Where(k => Inside(k.Key)).Select(k => (k.Key.r - r1, k.Key.c - c1, k.Value.Clone())).ToList()
            };
            if (Com.Given(Destination)) ((Range)Destination).Paste(clip);
            else sheet.book.app.clipboard = clip;
            return true;
        }

        /// <summary>Pastes the clipboard with its top-left cell here, replacing every cell the copied area covers.</summary>
        public object PasteSpecial(XlPasteType Paste, XlPasteSpecialOperation Operation, object SkipBlanks, object Transpose)
        {
            // All four arguments are ignored, so values, formats and links are always pasted as
            // copied, with blanks and without transposing. Excel honours these arguments.
            var clip = sheet.book.app.clipboard ?? throw Com.Error("Nothing has been copied.");
            this.Paste(clip);
            return true;
        }

        void Paste(Clip clip)
        {
            var target = new Range(sheet, r1, c1, r1 + clip.Rows - 1, c1 + clip.Columns - 1);
            foreach (var key in sheet.cells.Keys.Where(target.Inside).ToList()) sheet.cells.Remove(key);
            foreach (var (dr, dc, data) in clip.Cells) sheet.cells[(r1 + dr, c1 + dc)] = data.Clone();
        }

        public Range get_Offset(object RowOffset, object ColumnOffset)
        {
            int dr = Com.Given(RowOffset) ? Com.Int(RowOffset) : 0, dc = Com.Given(ColumnOffset) ? Com.Int(ColumnOffset) : 0;
            return new Range(sheet, r1 + dr, c1 + dc, r2 + dr, c2 + dc);
        }

        /// <summary>Removes the cells; those below move up, or, for whole columns and ranges taller than wide,
        /// those to the right move left. A Shift argument is not modelled.</summary>
        public object Delete(object Shift)
        {
            // Excel accepts a Shift argument that chooses the direction; this stub throws instead.
            if (Com.Given(Shift)) throw new NotSupportedException("Range.Delete with a Shift argument is not modelled.");
            bool up = WholeRows || (!WholeColumns && c2 - c1 >= r2 - r1);
            int h = r2 - r1 + 1, w = c2 - c1 + 1;
            var moved = new Dictionary<(int r, int c), CellData>();
            foreach (var k in sheet.cells)
            {
                var (r, c) = k.Key;
                if (Inside(k.Key)) continue;
                if (up && r > r2 && c >= c1 && c <= c2) r -= h;
                if (!up && c > c2 && r >= r1 && r <= r2) c -= w;
                moved[(r, c)] = k.Value;
            }
            sheet.cells.Clear();
            foreach (var k in moved) sheet.cells.Add(k.Key, k.Value);
            if (WholeColumns)
            {
                var widths = sheet.widths.Where(k => k.Key < c1 || k.Key > c2).ToDictionary(k => k.Key > c2 ? k.Key - w : k.Key, k => k.Value);
                sheet.widths.Clear();
                foreach (var k in widths) sheet.widths.Add(k.Key, k.Value);
            }
            // Tables recorded in the sheet's lists keep their old ranges here, whereas Excel moves
            // or shrinks tables along with their cells.
            return true;
        }

        public object Select()
        {
            // Only the sheet is activated and no selection is kept. In Excel, the range itself
            // becomes selected.
            sheet.Activate();
            return true;
        }

        /// <summary>Each cell as a one-cell Range, row by row; the bounds are fixed when the walk starts.</summary>
        public IEnumerator GetEnumerator()
        {
            foreach (var (r, c) in Positions().ToList()) yield return new Range(sheet, r, c, r, c);
        }

        internal bool Inside((int r, int c) k) => k.r >= r1 && k.r <= r2 && k.c >= c1 && k.c <= c2;

        int LastRow() => WholeColumns ? Math.Max(1, sheet.cells.Keys.Select(k => k.r).DefaultIfEmpty(1).Max()) : r2;
        int LastColumn() => WholeRows ? Math.Max(1, sheet.cells.Keys.Select(k => k.c).DefaultIfEmpty(1).Max()) : c2;
        (int rows, int cols) Extent() => (LastRow() - r1 + 1, LastColumn() - c1 + 1);

        internal IEnumerable<(int r, int c)> Positions()
        {
            int lastRow = LastRow(), lastColumn = LastColumn();
            for (int r = r1; r <= lastRow; r++)
                for (int c = c1; c <= lastColumn; c++)
                    yield return (r, c);
        }

        CellData Get(int r, int c) => sheet.cells.TryGetValue((r, c), out var d) ? d : null;

        internal CellData Cell(int r, int c)
        {
            if (!sheet.cells.TryGetValue((r, c), out var d)) sheet.cells[(r, c)] = d = new CellData();
            return d;
        }

        void SetValue(int r, int c, object value)
        {
            switch (value)
            {
                case null:
                case string s when s.Length == 0:
                    value = null; break;
                case string _:
                case bool _:
                    break;
                case DateTime d:
                    value = d.ToOADate(); break;
                case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                    value = Convert.ToDouble(n, CultureInfo.InvariantCulture); break;
                default:
                    value = value.ToString(); break;
            }
            if (value == null && Get(r, c) == null) return;
            var cell = Cell(r, c);
            cell.Value = value;
            if (cell.Empty) sheet.cells.Remove((r, c));
        }

        internal object GetFormat(string key) => Get(r1, c1) is CellData d && d.Format.TryGetValue(key, out var v) ? v : null;

        internal void SetFormat(string key, object value, IEnumerable<(int r, int c)> positions = null)
        {
            foreach (var (r, c) in (positions ?? Positions()).ToList()) Cell(r, c).Format[key] = value;
        }
    }

    public class Interior
    {
        readonly Range range;
        internal Interior(Range range) { this.range = range; }
        public object Color { get => range.GetFormat("Interior.Color"); set => range.SetFormat("Interior.Color", value); }
    }

    public class Font
    {
        readonly Range range;
        internal Font(Range range) { this.range = range; }
        public object Color { get => range.GetFormat("Font.Color"); set => range.SetFormat("Font.Color", value); }
        public object Bold { get => range.GetFormat("Font.Bold"); set => range.SetFormat("Font.Bold", value); }
        public object Italic { get => range.GetFormat("Font.Italic"); set => range.SetFormat("Font.Italic", value); }
        public object Underline { get => range.GetFormat("Font.Underline"); set => range.SetFormat("Font.Underline", value); }
        public object Strikethrough { get => range.GetFormat("Font.Strikethrough"); set => range.SetFormat("Font.Strikethrough", value); }
        public object Name { get => range.GetFormat("Font.Name"); set => range.SetFormat("Font.Name", value); }
        public object Size { get => range.GetFormat("Font.Size"); set => range.SetFormat("Font.Size", value); }
    }

    public class Borders
    {
        readonly Range range;
        internal Borders(Range range) { this.range = range; }
        public Border this[XlBordersIndex Index] => new Border(range, Index);
    }

    /// <summary>One outline edge of a range; its settings are stored on the cells along that edge.</summary>
    public class Border
    {
        readonly Range range;
        readonly XlBordersIndex edge;
        internal Border(Range range, XlBordersIndex edge) { this.range = range; this.edge = edge; }

        public object LineStyle { get => range.GetFormat(Key("LineStyle")); set => range.SetFormat(Key("LineStyle"), value, Edge()); }
        public object Weight { get => range.GetFormat(Key("Weight")); set => range.SetFormat(Key("Weight"), value, Edge()); }

        string Key(string what) => "Border." + edge + "." + what;

        IEnumerable<(int r, int c)> Edge()
        {
            var cells = range.Positions().ToList();
            switch (edge)
            {
                case XlBordersIndex.xlEdgeTop: return cells.Where(p => p.r == range.r1);
                case XlBordersIndex.xlEdgeBottom: int last = cells.Max(p => p.r); return cells.Where(p => p.r == last);
                case XlBordersIndex.xlEdgeLeft: return cells.Where(p => p.c == range.c1);
                default: int right = cells.Max(p => p.c); return cells.Where(p => p.c == right);
            }
        }
    }

    public class Hyperlinks
    {
        readonly Worksheet sheet;
        internal Hyperlinks(Worksheet sheet) { this.sheet = sheet; }

        /// <summary>Links every cell of Anchor. TextToDisplay, when not empty, becomes the first cell's value;
        /// an empty first cell otherwise shows the address (or sub-address).</summary>
        public object Add(object Anchor, string Address, object SubAddress, object ScreenTip, object TextToDisplay)
        {
            var anchor = Anchor as Range ?? throw Com.Error("The anchor must be a Range.");
            var link = new Link
            {
                Address = Address ?? "",
                SubAddress = Com.Given(SubAddress) ? SubAddress.ToString() : "",
                ScreenTip = Com.Given(ScreenTip) ? ScreenTip.ToString() : null
            };
            foreach (var (r, c) in anchor.Positions().ToList()) anchor.Cell(r, c).Link = link;
            var first = anchor.Cell(anchor.r1, anchor.c1);
            string text = Com.Given(TextToDisplay) ? TextToDisplay.ToString() : "";
            if (text.Length > 0) first.Value = text;
            else if (first.Value == null) first.Value = link.Address.Length > 0 ? link.Address : link.SubAddress;
            return link;
        }
    }

    public class ListObjects
    {
        readonly Worksheet sheet;
        internal ListObjects(Worksheet sheet) { this.sheet = sheet; }

        /// <summary>Records a table over Source; a table may not overlap another one.</summary>
        public ListObject Add(XlListObjectSourceType SourceType, object Source, object LinkSource, XlYesNoGuess XlListObjectHasHeaders, object Destination)
        {
            var range = Source as Range ?? throw Com.Error("The source must be a Range.");
            if (sheet.lists.Any(l => l.range.r1 <= range.r2 && range.r1 <= l.range.r2 && l.range.c1 <= range.c2 && range.c1 <= l.range.c2))
                throw Com.Error("A table cannot overlap another table.");
            // SourceType, LinkSource, the header flag and Destination are ignored, and only the
            // range is recorded. Excel builds a table with a header row and table styling.
            var list = new ListObject { range = range };
            sheet.lists.Add(list);
            return list;
        }
    }

    public class ListObject
    {
        internal Range range;
    }

    sealed class Link
    {
        public string Address, SubAddress, ScreenTip;
    }

    sealed class CellData
    {
        public object Value;
        public Dictionary<string, object> Format = new Dictionary<string, object>();
        public Link Link;
        public bool Empty => Value == null && Format.Count == 0 && Link == null;
        public CellData Clone() => new CellData { Value = Value, Format = new Dictionary<string, object>(Format), Link = Link };
    }

    sealed class Clip
    {
        public int Rows, Columns;
        public List<(int dr, int dc, CellData data)> Cells;
    }
}
