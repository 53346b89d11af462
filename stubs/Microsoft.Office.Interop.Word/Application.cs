// Stand-in for the Word interop assembly, used where Office cannot run.
// Application, documents and the selection: a plain in-memory model of paragraphs, page breaks and
// tables; files are in the plain form of PlainForm.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public enum WdWindowState { wdWindowStateNormal, wdWindowStateMinimize }
    public enum WdGoToItem { wdGoToPage }
    public enum WdGoToDirection { wdGoToLast }
    public enum WdUnits { wdStory }
    public enum WdBreakType { wdPageBreak }
    public enum WdAutoFitBehavior { wdAutoFitWindow }
    public enum WdTableFormat { wdTableFormatGrid1, wdTableFormatElegant, wdTableFormatWeb1 }

    public interface _Application
    {
        Documents Documents { get; }
        Window ActiveWindow { get; }
        bool Visible { get; set; }
        WdWindowState WindowState { get; set; }
    }

    /// <summary>Each instance is a separate Word session with its own documents.</summary>
    public class Application : _Application
    {
        internal Document active;
        public Application() { Documents = new Documents(this); }
        public Documents Documents { get; }
        public Window ActiveWindow => active?.ActiveWindow ?? throw Com.Error("No document is open.");
        public Document ActiveDocument => active ?? throw Com.Error("No document is open.");
        public bool Visible { get; set; }
        public WdWindowState WindowState { get; set; } = WdWindowState.wdWindowStateNormal;
    }

    public class Documents
    {
        readonly Application app;
        internal readonly List<Document> docs = new List<Document>();
        internal Documents(Application app) { this.app = app; }

        /// <summary>Reads a plain-form file (a template too); the other arguments are accepted and ignored.</summary>
        public Document Open(ref object fileName, ref object arg2, ref object arg3, ref object arg4, ref object arg5,
            ref object arg6, ref object arg7, ref object arg8, ref object arg9, ref object arg10, ref object arg11,
            ref object arg12, ref object arg13, ref object arg14, ref object arg15, ref object arg16)
        {
            string path = Path.GetFullPath(fileName.ToString());
            if (!File.Exists(path)) throw Com.Error("The file '" + fileName + "' could not be found.");
            return Start(PlainForm.Read(new Document(app, path), path));
        }

        Document Start(Document doc)
        {
            docs.Add(doc);
            app.active = doc;
            return doc;
        }
    }

    public class Window
    {
        internal Window(Selection selection) { Selection = selection; }
        public Selection Selection { get; }
    }

    /// <summary>An insertion point in a paragraph; it starts at the beginning of the document.</summary>
    public class Selection
    {
        readonly Document doc;
        internal Para para;
        internal int pos;
        internal Selection(Document doc) { this.doc = doc; }

        public Range Range => new Range(doc, para, pos);
        public Hyperlinks Hyperlinks => doc.Hyperlinks;

        /// <summary>wdStory moves to the end of the document; returns the number of characters moved.</summary>
        public int EndKey(ref object Unit, ref object Extend)
        {
            if (Com.Given(Unit) && Com.Int(Unit) != (int)WdUnits.wdStory) throw new NotSupportedException("EndKey supports wdStory only.");
            if (Com.Given(Extend) && Com.Int(Extend) != 0) throw new NotSupportedException("EndKey does not extend the selection.");
            int from = doc.Offset(para, pos);
            para = (Para)doc.blocks[doc.blocks.Count - 1];
            pos = para.Length;
            return doc.Offset(para, pos) - from;
        }

        public void TypeText(string Text) => doc.InsertText(para, pos, Text ?? "", null);
        public void TypeParagraph() => doc.InsertText(para, pos, "\r", null);
    }

    public class Document
    {
        internal readonly Application app;
        internal string path;
        internal readonly List<object> blocks = new List<object> { new Para() };   // Para, Table or PageBreak; always ends with a Para
        internal readonly List<KeyValuePair<string, object>> bookmarks = new List<KeyValuePair<string, object>>();
        readonly Selection selection;

        internal Document(Application app, string path)
        {
            this.app = app;
            this.path = path;
            selection = new Selection(this);
            ActiveWindow = new Window(selection);
        }

        public Window ActiveWindow { get; }
        public Tables Tables => new Tables(this);
        public Bookmarks Bookmarks => new Bookmarks(this);
        public Hyperlinks Hyperlinks => new Hyperlinks(this);

        /// <summary>wdGoToPage/wdGoToLast: the start of the last page (after the last page break). The selection does not move.</summary>
        public Range GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            if (Com.Int(What) != (int)WdGoToItem.wdGoToPage || Com.Int(Which) != (int)WdGoToDirection.wdGoToLast)
                throw new NotSupportedException("GoTo supports wdGoToPage with wdGoToLast only.");
            var target = blocks[blocks.FindLastIndex(b => b is PageBreak) + 1];
            return target is Table table ? table.Range : new Range(this, (Para)target, 0);
        }

        public void SaveAs(object FileName)
        {
            path = Path.GetFullPath(FileName.ToString());
            PlainForm.Write(this, path);
        }

        internal void Reset()
        {
            selection.para = (Para)blocks.First(b => b is Para);
            selection.pos = 0;
        }

        internal void Check(object block)
        {
            if (!blocks.Contains(block)) throw Com.Error("The range is no longer part of the document.");
        }

        /// <summary>Inserts text at a point; each CR starts a new paragraph. A selection at or after the point moves along.</summary>
        internal void InsertText(Para para, int pos, string text, Hyperlink link)
        {
            Check(para);
            pos = Math.Min(pos, para.Length);
            int? carried = selection.para == para && selection.pos >= pos ? selection.pos - pos : (int?)null;
            var parts = text.Split('\r');
            Runs.Insert(para.Runs, pos, parts[0], link);
            pos += parts[0].Length;
            foreach (var part in parts.Skip(1))
            {
                var next = new Para { Runs = Runs.SplitOff(para.Runs, pos) };
                blocks.Insert(blocks.IndexOf(para) + 1, next);
                para = next;
                Runs.Insert(para.Runs, 0, part, link);
                pos = part.Length;
            }
            if (carried != null) { selection.para = para; selection.pos = pos + carried.Value; }
        }

        /// <summary>Splits the paragraph at the point and puts the block between the halves; an empty first half is dropped.</summary>
        internal void InsertBlock(Para para, int pos, object block)
        {
            Check(para);
            pos = Math.Min(pos, para.Length);
            var tail = new Para { Runs = Runs.SplitOff(para.Runs, pos) };
            int index = blocks.IndexOf(para);
            if (para.Length == 0)
            {
                blocks[index] = block;
                for (int i = 0; i < bookmarks.Count; i++)
                    if (bookmarks[i].Value == para) bookmarks[i] = new KeyValuePair<string, object>(bookmarks[i].Key, block);
            }
            else blocks.Insert(++index, block);
            blocks.Insert(index + 1, tail);
            if (selection.para == para && selection.pos >= pos) { selection.para = tail; selection.pos -= pos; }
        }

        /// <summary>Character position of a point, counting a paragraph mark, a page break and each cell's end as one character.</summary>
        internal int Offset(Para para, int pos)
        {
            int offset = 0;
            foreach (var block in blocks.TakeWhile(b => b != para))
                offset += block is Para p ? p.Length + 1
                    : block is Table t ? t.rows.Sum(r => r.cells.Sum(c => Runs.Plain(c.runs).Length + 1) + 1)
                    : 1;
            return offset + pos;
        }
    }

    sealed class PageBreak { }

    static class Com
    {
        internal static bool Given(object o) => o != null && !(o is System.Reflection.Missing);
        internal static int Int(object o) => Convert.ToInt32(o);
        internal static COMException Error(string message) => new COMException(message, unchecked((int)0x800A1066));
    }
}
