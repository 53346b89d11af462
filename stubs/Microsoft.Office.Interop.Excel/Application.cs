// Stand-in for the Excel interop assembly, used where Office cannot run.
// Application, workbooks and sheets: a plain in-memory model; files are in the plain form of PlainForm.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWindowState { xlNormal, xlMinimized }
    public enum XlBordersIndex { xlEdgeTop, xlEdgeLeft, xlEdgeBottom, xlEdgeRight }
    public enum XlLineStyle { xlContinuous, xlLineStyleNone }
    public enum XlBorderWeight { xlThin }
    public enum XlListObjectSourceType { xlSrcRange }
    public enum XlYesNoGuess { xlYes }
    public enum XlPasteType { xlPasteAll }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone }

    public interface _Application
    {
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        Window ActiveWindow { get; }
        bool Visible { get; set; }
        XlWindowState WindowState { get; set; }
        int Hwnd { get; }
    }

    /// <summary>Each instance is a separate Excel session with its own workbooks and clipboard.</summary>
    public class Application : _Application
    {
        internal Clip clipboard;
        public Application() { Workbooks = new Workbooks(this); }
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public Window ActiveWindow => ActiveWorkbook?.window;
        /// <summary>
        /// Only stored here: setting it shows or hides no window, whereas in Excel it does.
        /// </summary>
        public bool Visible { get; set; }
        public XlWindowState WindowState { get; set; } = XlWindowState.xlNormal;
        /// <summary>
        /// Always 0 in this stub, whereas Excel gives the handle of its main window.
        /// </summary>
        public int Hwnd => 0;
    }

    public class ApplicationClass : Application { }

    public class Workbooks : IEnumerable
    {
        readonly Application app;
        internal readonly List<Workbook> books = new List<Workbook>();
        int counter;

        internal Workbooks(Application app) { this.app = app; }

        public IEnumerator GetEnumerator() => books.ToList().GetEnumerator();

        /// <summary>A new workbook "BookN" with one sheet, or a copy of the plain-form file Template names.</summary>
        public Workbook Add(object Template)
        {
            var book = new Workbook(app, "Book" + ++counter, null);
            if (Com.Given(Template)) PlainForm.Read(book, Path.GetFullPath(Template.ToString()));
            else book.Insert(0, "Sheet1");
            books.Add(book);
            book.Activate();
            return book;
        }

        /// <summary>Reads a plain-form file; the other arguments are accepted and ignored.</summary>
        public Workbook Open(string Filename, params object[] options)
        {
            string path = Path.GetFullPath(Filename);
            var book = books.FirstOrDefault(b => string.Equals(b.path, path, StringComparison.OrdinalIgnoreCase));
            if (book == null)
            {
                if (!File.Exists(path)) throw Com.Error("'" + Filename + "' could not be found.");
                book = new Workbook(app, Path.GetFileName(path), path);
                PlainForm.Read(book, path);
                books.Add(book);
            }
            book.Activate();
            return book;
        }
    }

    public interface _Workbook
    {
        void SaveCopyAs(object Filename);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public class Workbook : _Workbook
    {
        internal readonly Application app;
        internal string path;
        internal readonly List<Worksheet> sheets = new List<Worksheet>();
        internal Worksheet active;
        internal readonly Window window = new Window();

        internal Workbook(Application app, string name, string path) { this.app = app; Name = name; this.path = path; }

        public string Name { get; private set; }
        public string FullName => path ?? Name;
        public Sheets Sheets => new Sheets(this);
        public Sheets Worksheets => Sheets;
        public object ActiveSheet => active;

        public void Activate() => app.ActiveWorkbook = this;

        public void SaveCopyAs(object Filename) => PlainForm.Write(this, Path.GetFullPath(Filename.ToString()));

        public void SaveAs(object Filename)
        {
            path = Path.GetFullPath(Filename.ToString());
            Name = Path.GetFileName(path);
            PlainForm.Write(this, path);
        }

        /// <summary>SaveChanges true saves first (to Filename when given); false or missing discards.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // When SaveChanges is missing, this stub discards the changes, whereas Excel asks the
            // user whether to save. RouteWorkbook is ignored.
            if (!app.Workbooks.books.Contains(this)) throw Com.Error("The workbook is already closed.");
            if (Com.Given(SaveChanges) && Convert.ToBoolean(SaveChanges))
            {
                if (Com.Given(Filename)) SaveAs(Filename);
                else if (path != null) PlainForm.Write(this, path);
                else throw Com.Error("A new workbook needs a file name to be saved.");
            }
            app.Workbooks.books.Remove(this);
            if (app.ActiveWorkbook == this) app.ActiveWorkbook = app.Workbooks.books.LastOrDefault();
        }

        internal Worksheet Insert(int index, string name)
        {
            var sheet = new Worksheet(this);
            sheet.Name = name;
            sheets.Insert(index, sheet);
            if (active == null) active = sheet;
            return sheet;
        }
    }

    public class Sheets : IEnumerable
    {
        readonly Workbook book;
        internal Sheets(Workbook book) { this.book = book; }

        public IEnumerator GetEnumerator() => book.sheets.ToList().GetEnumerator();

        /// <summary>By 1-based position or by name (any letter case).</summary>
        public object this[object Index]
        {
            get
            {
                var sheet = Index is string name
                    ? book.sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                    : book.sheets.ElementAtOrDefault(Com.Int(Index) - 1);
                return sheet ?? throw Com.Error("Invalid index.", unchecked((int)0x8002000B));
            }
        }

        /// <summary>Adds Count sheets (default 1) before Before, after After, or before the active sheet,
        /// names them SheetN, activates the last one and returns it.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            // Type is ignored, so every sheet added is a worksheet; Excel can also add other sheet
            // types, such as chart sheets.
            int index = Com.Given(Before) ? Position(Before)
                : Com.Given(After) ? Position(After) + 1
                : book.active == null ? book.sheets.Count : book.sheets.IndexOf(book.active);
            Worksheet sheet = null;
            for (int i = 0, n = Com.Given(Count) ? Com.Int(Count) : 1; i < n; i++)
            {
                int number = book.sheets.Count + 1;
                while (book.sheets.Any(s => string.Equals(s.Name, "Sheet" + number, StringComparison.OrdinalIgnoreCase))) number++;
                sheet = book.Insert(index++, "Sheet" + number);
            }
            sheet?.Activate();
            return sheet;
        }

        int Position(object sheet)
        {
            int i = book.sheets.IndexOf(sheet as Worksheet);
            return i >= 0 ? i : throw Com.Error("Before/After must be a sheet of this workbook.");
        }
    }

    public class Worksheet
    {
        internal readonly Workbook book;
        internal readonly Dictionary<(int r, int c), CellData> cells = new Dictionary<(int r, int c), CellData>();
        internal readonly Dictionary<int, double> widths = new Dictionary<int, double>();
        internal readonly List<ListObject> lists = new List<ListObject>();
        string name;

        internal Worksheet(Workbook book) { this.book = book; }

        /// <summary>1 to 31 characters, none of \ / ? * [ ] :, unique in the workbook in any letter case.</summary>
        public string Name
        {
            get => name;
            set
            {
                if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(@"\/?*[]:".ToCharArray()) >= 0)
                    throw Com.Error("'" + value + "' is not a valid sheet name.");
                if (book.sheets.Any(s => s != this && string.Equals(s.name, value, StringComparison.OrdinalIgnoreCase)))
                    throw Com.Error("A sheet named '" + value + "' already exists.");
                name = value;
            }
        }

        public Range Cells => new Range(this, 1, 1, Range.MaxRows, Range.MaxColumns);

        /// <summary>The rectangle from the first to the last cell holding a value, format or link; A1 when empty.</summary>
        public Range UsedRange => cells.Count == 0 ? new Range(this, 1, 1, 1, 1)
            : new Range(this, cells.Keys.Min(k => k.r), cells.Keys.Min(k => k.c), cells.Keys.Max(k => k.r), cells.Keys.Max(k => k.c));

        public ListObjects ListObjects => new ListObjects(this);

        public void Activate()
        {
            book.Activate();
            book.active = this;
        }

        /// <summary>
        /// Replace is ignored. In Excel, false extends the current selection instead of replacing
        /// it.
        /// </summary>
        public void Select(object Replace) => Activate();
    }

    public class Window
    {
        /// <summary>
        /// Only a stored flag here; in Excel, setting it freezes the panes at the active cell.
        /// </summary>
        public bool FreezePanes { get; set; }
    }

    static class Com
    {
        internal static bool Given(object o) => o != null && !(o is System.Reflection.Missing);
        internal static int Int(object o) => Convert.ToInt32(o);
        internal static COMException Error(string message, int code = unchecked((int)0x800A03EC)) => new COMException(message, code);
    }
}
