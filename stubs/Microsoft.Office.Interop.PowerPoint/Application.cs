// Stand-in for the PowerPoint interop assembly, used where Office cannot run.
// Application, presentations and slides: a plain in-memory model; files are in the plain form of PlainForm.cs.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsPresentation = 1 }
    public enum PpSlideLayout { ppLayoutBlank = 12 }

    public interface _Application
    {
        Presentations Presentations { get; }
        MsoTriState Visible { get; set; }
        string Version { get; }
        void Quit();
    }

    public class Application : _Application
    {
        public Application() { Presentations = new Presentations(this); }
        public Presentations Presentations { get; }
        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;
        /// <summary>
        /// Version is fixed at 16.0 in this stub, unlike PowerPoint, which reports the installed
        /// version.
        /// </summary>
        public string Version => "16.0";
        public void Quit() { Presentations.open.Clear(); }
    }

    public class Presentations
    {
        readonly Application app;
        internal readonly List<Presentation> open = new List<Presentation>();
        internal Presentations(Application app) { this.app = app; }

        /// <summary>
        /// ReadOnly, Untitled and WithWindow are ignored, and the file is read in the plain text
        /// form rather than as a PowerPoint file.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse,
                                 MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var p = new Presentation(app);
            PlainForm.Read(p, FileName);
            open.Add(p);
            return p;
        }
    }

    public class Presentation
    {
        readonly Application app;
        internal Presentation(Application app) { this.app = app; Slides = new Slides(this); }
        public Slides Slides { get; }
        public PageSetup PageSetup { get; } = new PageSetup();
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsPresentation,
                           MsoTriState EmbedTrueTypeFonts = MsoTriState.msoFalse) => PlainForm.Write(this, FileName);
        public void Close() { app.Presentations.open.Remove(this); }
        public void NewWindow() { }   // no windows here
    }

    public class PageSetup
    {
        public float SlideHeight { get; internal set; } = 540;
    }

    public class Slides : IEnumerable
    {
        readonly Presentation presentation;
        internal readonly List<Slide> list = new List<Slide>();
        internal Slides(Presentation presentation) { this.presentation = presentation; }
        public int Count => list.Count;

        public Slide Add(int Index, PpSlideLayout Layout)
        {
            var slide = new Slide(presentation);
            list.Insert(Index - 1, slide);
            return slide;
        }

        public IEnumerator GetEnumerator() { for (int i = 0; i < list.Count; i++) yield return list[i]; }
    }

    public class Slide
    {
        readonly Presentation presentation;
        internal Slide(Presentation presentation) { this.presentation = presentation; Shapes = new Shapes(this); }
        public Shapes Shapes { get; }
        public int SlideIndex => presentation.Slides.list.IndexOf(this) + 1;
    }
}
