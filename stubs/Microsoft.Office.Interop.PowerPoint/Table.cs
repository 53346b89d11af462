// Stand-in for the PowerPoint interop assembly, used where Office cannot run.
// Tables: rows, columns and cells (each cell holds a text shape), cell borders. Indexes are 1-based.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Models a table as lists of rows and columns, where each row holds one Cell per column.
    /// Rows.Add and Columns.Add keep that grid rectangular by adding cells as needed. Indexers are
    /// 1-based, and the table's width is the sum of its column widths.
    /// </summary>
    public enum PpBorderType { ppBorderTop = 1, ppBorderLeft = 2, ppBorderBottom = 3, ppBorderRight = 4 }

    public class Table
    {
        internal readonly Shape frame;
        internal readonly List<Row> rows = new List<Row>();
        internal readonly List<Column> columns = new List<Column>();

        internal Table(Shape frame) { this.frame = frame; Rows = new Rows(this); Columns = new Columns(this); }
        public Rows Rows { get; }
        public Columns Columns { get; }
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list, where PowerPoint
        /// raises a COMException.
        /// </summary>
        public Cell Cell(int Row, int Column) => rows[Row - 1].cells[Column - 1];
        internal float TotalWidth => columns.Sum(c => c.Width);
        internal Cell NewCell() => new Cell(frame);
    }

    public class Rows : IEnumerable
    {
        readonly Table table;
        internal Rows(Table table) { this.table = table; }
        public int Count => table.rows.Count;
        public Row this[int Index] => table.rows[Index - 1];

        // -1 appends; otherwise the new row goes before row BeforeRow. It takes its neighbour's height.
        public Row Add(int BeforeRow = -1)
        {
            int at = BeforeRow < 1 ? table.rows.Count : BeforeRow - 1;
            var row = new Row(table)
            {
                Height = table.rows.Count == 0 ? Shapes.DefaultRowHeight : table.rows[System.Math.Max(0, at - 1)].Height
            };
            for (int c = 0; c < table.columns.Count; c++) row.cells.Add(table.NewCell());
            table.rows.Insert(at, row);
            return row;
        }

        public IEnumerator GetEnumerator() { for (int i = 0; i < table.rows.Count; i++) yield return table.rows[i]; }
    }

    public class Row
    {
        readonly Table table;
        internal readonly List<Cell> cells = new List<Cell>();
        internal Row(Table table) { this.table = table; }
        public float Height { get; set; }
        public CellRange Cells => new CellRange(cells);
        public void Delete() { table.rows.Remove(this); }
    }

    public class Columns
    {
        readonly Table table;
        internal Columns(Table table) { this.table = table; }
        public int Count => table.columns.Count;
        public Column this[int Index] => table.columns[Index - 1];

        // -1 appends; otherwise the new column goes before column BeforeColumn. It takes its neighbour's width.
        public Column Add(int BeforeColumn = -1)
        {
            int at = BeforeColumn < 1 ? table.columns.Count : BeforeColumn - 1;
            var column = new Column(table)
            {
                Width = table.columns.Count == 0 ? Shapes.DefaultWidth : table.columns[System.Math.Max(0, at - 1)].Width
            };
            foreach (var row in table.rows) row.cells.Insert(at, table.NewCell());
            table.columns.Insert(at, column);
            return column;
        }
    }

    public class Column
    {
        readonly Table table;
        internal Column(Table table) { this.table = table; }
        public float Width { get; set; }
        public CellRange Cells
        {
            get
            {
                int c = table.columns.IndexOf(this);
                return new CellRange(table.rows.Select(r => r.cells[c]).ToList());
            }
        }
    }

    public class CellRange : IEnumerable
    {
        readonly List<Cell> cells;
        internal CellRange(List<Cell> cells) { this.cells = cells; }
        public int Count => cells.Count;
        public Cell this[int Index] => cells[Index - 1];
        public IEnumerator GetEnumerator() { for (int i = 0; i < cells.Count; i++) yield return cells[i]; }
    }

    public class Cell
    {
        internal Cell(Shape frame)
        {
            Shape = new Shape(frame, null, 0, 0, 0) { textFrame = new TextFrame() };
        }
        public Shape Shape { get; }
        public Borders Borders { get; } = new Borders();
    }

    public class Borders
    {
        readonly Dictionary<PpBorderType, LineFormat> lines = new Dictionary<PpBorderType, LineFormat>();
        public LineFormat this[PpBorderType BorderType]
        {
            get
            {
                if (!lines.TryGetValue(BorderType, out var line)) lines[BorderType] = line = new LineFormat();
                return line;
            }
        }
    }

    public class LineFormat
    {
        readonly ColorFormat foreColor = new ColorFormat();
        public ColorFormat BackColor { get; } = new ColorFormat { RGB = 0xFFFFFF };
        // Assigning copies the colour, so two borders never share one ColorFormat.
        public ColorFormat ForeColor { get => foreColor; set => foreColor.RGB = value.RGB; }
        public int Style { get; set; } = 1;
        public float Transparency { get; set; }
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public float Weight { get; set; } = 1;
    }
}
