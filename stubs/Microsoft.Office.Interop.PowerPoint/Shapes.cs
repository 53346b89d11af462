// Stand-in for the PowerPoint interop assembly, used where Office cannot run.
// Shapes, text frames, text ranges (with an in-memory clipboard), fonts and fills.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Keeps a slide's shapes in memory, in insertion order. AddTable places a table at default
    /// coordinates when Left or Top is negative, splits Width evenly over the columns, and sets
    /// each row's height to Height divided by the row count, or to 20 points.
    /// </summary>
    public class Shapes : IEnumerable
    {
        internal const float DefaultLeft = 36, DefaultTop = 108, DefaultWidth = 648, DefaultRowHeight = 20;
        readonly Slide slide;
        internal readonly List<Shape> list = new List<Shape>();
        internal Shapes(Slide slide) { this.slide = slide; }
        public int Count => list.Count;

        public Shape AddTable(int NumRows, int NumColumns, float Left = -1, float Top = -1, float Width = -1, float Height = -1)
        {
            if (Width < 0) Width = DefaultWidth;
            float rowHeight = Height > 0 && NumRows > 0 ? Height / NumRows : DefaultRowHeight;
            var shape = new Shape(slide, "Table " + (list.Count + 1), Left < 0 ? DefaultLeft : Left, Top < 0 ? DefaultTop : Top, Width);
            shape.table = new Table(shape);
            for (int c = 0; c < NumColumns; c++) shape.table.Columns.Add().Width = Width / NumColumns;
            for (int r = 0; r < NumRows; r++) shape.table.Rows.Add().Height = rowHeight;
            list.Add(shape);
            return shape;
        }

        internal Shape AddText(string name, float left, float top, float width, string text)
        {
            var shape = new Shape(slide, name, left, top, width) { textFrame = new TextFrame() };
            shape.textFrame.Text = text;
            list.Add(shape);
            return shape;
        }

        public IEnumerator GetEnumerator() { for (int i = 0; i < list.Count; i++) yield return list[i]; }
    }

    public class Shape
    {
        internal Table table;
        internal TextFrame textFrame;
        float width;

        internal Shape(object parent, string name, float left, float top, float width)
        {
            Parent = parent; Name = name; Left = left; Top = top; this.width = width;
        }

        public object Parent { get; }
        public string Name { get; set; }
        public float Left { get; internal set; }
        public float Top { get; internal set; }
        public float Width => table != null ? table.TotalWidth : width;
        public MsoTriState HasTable => table != null ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        public MsoTriState HasTextFrame => textFrame != null ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        /// <summary>
        /// Without a table this throws InvalidOperationException, where PowerPoint raises a
        /// COMException.
        /// </summary>
        public Table Table => table ?? throw new InvalidOperationException("This shape does not have a table.");
        public TextFrame TextFrame => textFrame ?? throw new InvalidOperationException("This shape does not have a text frame.");
        public FillFormat Fill { get; } = new FillFormat();
    }

    public class TextFrame
    {
        internal string Text = "";
        internal readonly Font Font = new Font();
        internal TextFrame() { TextRange = new TextRange(this); }
        public TextRange TextRange { get; }
        public MsoTriState HasText => Text.Length > 0 ? MsoTriState.msoTrue : MsoTriState.msoFalse;
    }

    public class TextRange
    {
        /// <summary>
        /// This clipboard is a static field shared by every TextRange in the process, and it never
        /// touches the system clipboard that PowerPoint's Copy and Paste use.
        /// </summary>
        static string clipText;
        static Font clipFont;
        readonly TextFrame frame;
        internal TextRange(TextFrame frame) { this.frame = frame; }

        public string Text { get => frame.Text; set => frame.Text = value ?? ""; }
        public Font Font => frame.Font;

        public void Copy()
        {
            clipText = frame.Text;
            clipFont = new Font();
            clipFont.CopyFrom(frame.Font);
        }

        // Replaces this range with the clipboard text and its formatting.
        public TextRange Paste()
        {
            if (clipText == null) throw new InvalidOperationException("The clipboard is empty.");
            frame.Text = clipText;
            frame.Font.CopyFrom(clipFont);
            return this;
        }
    }

    public class Font
    {
        public MsoTriState Bold { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Italic { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Subscript { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Superscript { get; set; } = MsoTriState.msoFalse;
        public string Name { get; set; } = "Calibri";
        public float Size { get; set; } = 18;

        internal void CopyFrom(Font f)
        {
            Bold = f.Bold; Italic = f.Italic; Subscript = f.Subscript; Superscript = f.Superscript; Name = f.Name; Size = f.Size;
        }
    }

    public class FillFormat
    {
        public ColorFormat BackColor { get; } = new ColorFormat { RGB = 0xFFFFFF };
        public ColorFormat ForeColor { get; } = new ColorFormat();
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }
}
