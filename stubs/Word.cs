// Stand-in for Word's object model (Microsoft.Office.Interop.Word). Not a word processor: a
// document is its characters and pictures in order, a picture counting as one character, with
// floating shapes, variables and bookmarks beside them. Only the members MsLily calls, written
// from its calls. Reads take the application's lock, so the selection watcher may read from its
// own thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdCursorType { wdCursorWait = 0, wdCursorNormal = 2 }
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdParagraph = 4, wdStory = 6 }
    public enum WdMovementType { wdMove = 0, wdExtend = 1 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdNewDocumentType { wdNewBlankDocument = 0 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1 }
    public enum WdWrapTypeMerged { wdWrapMergeSquare = 0, wdWrapMergeTight = 1, wdWrapMergeTopBottom = 4, wdWrapMergeInline = 7 }
    public enum WdRelativeHorizontalPosition { wdRelativeHorizontalPositionMargin = 0, wdRelativeHorizontalPositionPage = 1 }
    public enum WdRelativeVerticalPosition { wdRelativeVerticalPositionMargin = 0, wdRelativeVerticalPositionPage = 1 }

    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentChangeEventHandler();
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowBeforeDoubleClickEventHandler(Selection Sel, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowBeforeRightClickEventHandler(Selection Sel, ref bool Cancel);

    public class Application
    {
        internal readonly object Sync = new object();
        private Window active;
        private int newCount;
        /// <summary>The stand-in's own clipboard: content copied or cut, pictures with their alt text.</summary>
        internal List<object> Clipboard = new List<object>();

        public Application()
        {
            Documents = new Documents(this);
            Options = new Options();
            System = new SystemInfo();
            UndoRecord = new UndoRecord(this);
            CommandBars = new CommandBars(this);
        }

        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_WindowBeforeDoubleClickEventHandler WindowBeforeDoubleClick;
        public event ApplicationEvents4_WindowBeforeRightClickEventHandler WindowBeforeRightClick;

        /// <summary>Set by the host: runs a command by its id as the toolbar would (ExecuteMso).</summary>
        public Action<string> CommandRunner;

        public Documents Documents { get; }
        public Options Options { get; }
        public SystemInfo System { get; }
        public UndoRecord UndoRecord { get; }
        public CommandBars CommandBars { get; }
        /// <summary>
        /// Only stored: nothing here draws differently when it is false, unlike Word.
        /// </summary>
        public bool ScreenUpdating { get; set; } = true;
        /// <summary>
        /// A fixed version string, where Word reports the version that is installed.
        /// </summary>
        public string Version => "16.0";
        public Window ActiveWindow => active;
        public Document ActiveDocument => active?.Document;
        public Selection Selection => active?.Selection;

        public Document NewDocument(string name = null)
        {
            Document doc = new Document(this, name ?? "Document" + (++newCount));
            lock (Sync) Documents.List.Add(doc);
            Activate(doc.ActiveWindow);
            return doc;
        }

        /// <summary>Makes the window active and raises WindowActivate and DocumentChange, as Word does.</summary>
        public void Activate(Window window)
        {
            if (active == window) return;
            active = window;
            WindowActivate?.Invoke(window.Document, window);
            DocumentChange?.Invoke();
        }

        public Document Open(string path)
        {
            Document doc = new Document(this, Path.GetFileName(path)) { FullNameValue = Path.GetFullPath(path) };
            // Only this host's own line format can be read. Any other file, a .docx included,
            // makes Load throw IOException, unlike Word, which opens its own formats.
            doc.Load(path);
            lock (Sync) Documents.List.Add(doc);
            Activate(doc.ActiveWindow);
            DocumentOpen?.Invoke(doc);
            return doc;
        }

        public bool Save(Document doc, string path)
        {
            bool saveAsUI = false, cancel = false;
            DocumentBeforeSave?.Invoke(doc, ref saveAsUI, ref cancel);
            if (cancel) return false;
            doc.FullNameValue = Path.GetFullPath(path);
            doc.Name = Path.GetFileName(path);
            doc.Store(path);
            doc.Saved = true;
            return true;
        }

        internal bool Close(Document doc)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(doc, ref cancel);
            if (cancel) return false;
            lock (Sync) Documents.List.Remove(doc);
            doc.Closed = true;
            if (active == doc.ActiveWindow)
            {
                active = null;
                if (Documents.Count > 0) Activate(Documents.List[Documents.Count - 1].ActiveWindow);
                else DocumentChange?.Invoke();
            }
            return true;
        }

        public bool RaiseDoubleClick()
        {
            bool cancel = false;
            WindowBeforeDoubleClick?.Invoke(Selection, ref cancel);
            return cancel;
        }

        public bool RaiseRightClick()
        {
            bool cancel = false;
            WindowBeforeRightClick?.Invoke(Selection, ref cancel);
            return cancel;
        }
    }

    public class Documents : IEnumerable
    {
        private readonly Application app;
        internal readonly List<Document> List = new List<Document>();
        internal Documents(Application app) { this.app = app; }
        public int Count { get { lock (app.Sync) return List.Count; } }
        /// <summary>
        /// Only a 1-based number works here. A document name, which Word also accepts, makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public Document this[object index] => List[Convert.ToInt32(index) - 1];
        public IEnumerator GetEnumerator() { lock (app.Sync) return List.ToList().GetEnumerator(); }

        public Document Add(object Template = null, object NewTemplate = null, object DocumentType = null, object Visible = null)
        {
            return app.NewDocument();
        }
    }

    public class Options
    {
        public WdWrapTypeMerged PictureWrapType { get; set; } = WdWrapTypeMerged.wdWrapMergeInline;
    }

    public class SystemInfo
    {
        public WdCursorType Cursor { get; set; } = WdCursorType.wdCursorNormal;
    }

    public class CommandBars
    {
        private readonly Application app;
        internal CommandBars(Application app) { this.app = app; }
        public void ExecuteMso(string idMso) { app.CommandRunner?.Invoke(idMso); }
    }

    /// <summary>Undo of the last custom record: a snapshot of the active document taken at its start.</summary>
    public class UndoRecord
    {
        private readonly Application app;
        internal UndoRecord(Application app) { this.app = app; }
        /// <summary>
        /// Word groups the edits that follow into one undo entry until EndCustomRecord. Here the
        /// call only snapshots the active document's characters, pictures, floating shapes and
        /// variables, and EndCustomRecord does nothing.
        /// </summary>
        public void StartCustomRecord(string Name = "")
        {
            app.ActiveDocument?.TakeSnapshot();
        }
        public void EndCustomRecord() { }
    }

    public class Window
    {
        internal Window(Document doc) { Document = doc; Selection = new Selection(doc); }
        public Document Document { get; }
        public Selection Selection { get; }
        /// <summary>
        /// A fixed 600 unless set, where Word derives it from the window's size.
        /// </summary>
        public int UsableHeight { get; set; } = 600;
        public void Activate() { Document.Application.Activate(this); }
    }

    public class PageSetup
    {
        // A4 with 2.5 cm margins, in points.
        public float PageWidth => 595.3f;
        public float LeftMargin => 70.85f;
        public float RightMargin => 70.85f;
    }

    public class Font
    {
        private readonly Range range;
        internal Font(Range range) { this.range = range; }
        public float Size
        {
            // One size serves the whole document: reading or setting it through any range acts on
            // Document.FontSize. In Word, Font.Size belongs to the characters of that range.
            get => range.Document.FontSize;
            set => range.Document.FontSize = value;
        }
        /// <summary>Raises or lowers the pictures in the range, in points.</summary>
        public int Position
        {
            // Reads the first picture's offset, or 0 with no picture, and setting moves only the
            // pictures. Word moves the range's text too and reports wdUndefined when the range is
            // mixed.
            get { InlineShape first = range.InlineShapes.Cast<InlineShape>().FirstOrDefault(); return first?.Position ?? 0; }
            set { foreach (InlineShape ish in range.InlineShapes) ish.Position = value; range.Document.Touch(); }
        }
    }

    public class Document
    {
        /// <summary>A character (char) or a picture (InlineShape) each.</summary>
        internal List<object> Nodes = new List<object>();
        internal List<Shape> Floating = new List<Shape>();
        internal List<Variable> Vars = new List<Variable>();
        internal List<Bookmark> Marks = new List<Bookmark>();
        internal string FullNameValue;
        public bool Closed { get; internal set; }
        private Snapshot undo;
        /// <summary>Grows with every change, so a view knows when to redraw.</summary>
        public int ChangeCount { get; private set; }

        internal Document(Application app, string name)
        {
            Application = app;
            Name = name;
            Variables = new Variables(this);
            Bookmarks = new Bookmarks(this);
            InlineShapes = new InlineShapes(() => Range());
            Shapes = new Shapes(this);
            ActiveWindow = new Window(this);
        }

        internal object Sync => Application.Sync;
        public Application Application { get; }
        private string name;
        /// <summary>As in Word, a closed document's members throw.</summary>
        public string Name
        {
            get { if (Closed) throw new global::System.Runtime.InteropServices.COMException("Object has been deleted."); return name; }
            internal set => name = value;
        }
        public string FullName => FullNameValue ?? Name;
        public bool Saved { get; set; } = true;
        public float FontSize { get; set; } = 12f;
        public Window ActiveWindow { get; }
        public Variables Variables { get; }
        public Bookmarks Bookmarks { get; }
        public InlineShapes InlineShapes { get; }
        public Shapes Shapes { get; }
        public Characters Characters => new Characters(this);
        public int Length { get { lock (Sync) return Nodes.Count; } }

        public Range Range(object Start = null, object End = null)
        {
            int s = Start == null ? 0 : Convert.ToInt32(Start);
            int e = End == null ? Length : Convert.ToInt32(End);
            return new Range(this, s, e);
        }

        public string Text
        {
            get { lock (Sync) return TextOf(0, Nodes.Count); }
        }

        internal string TextOf(int start, int end)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = Math.Max(0, start); i < Math.Min(end, Nodes.Count); i++)
                sb.Append(Nodes[i] is char c ? c : '/');
            return sb.ToString();
        }

        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            // SaveChanges and the other arguments are ignored, so the document closes unsaved and
            // without a prompt. Word by default asks whether to save changes.
            Application.Close(this);
        }

        public void Activate() { Application.Activate(ActiveWindow); }

        public bool Undo(ref object Times)
        {
            // Times is ignored: one call restores the single snapshot from StartCustomRecord, and
            // bookmarks are left as they are. With no snapshot nothing is undone and false comes
            // back, even after edits that Word could undo.
            if (undo == null) return false;
            lock (Sync)
            {
                Nodes = undo.Nodes; Floating = undo.Floating; Vars = undo.Vars;
                foreach (Variable v in Vars) v.Owner = this;
                undo = null;
            }
            ActiveWindow.Selection.SetRange(Math.Min(ActiveWindow.Selection.Start, Length), Math.Min(ActiveWindow.Selection.Start, Length));
            Touch();
            return true;
        }

        internal void TakeSnapshot()
        {
            lock (Sync)
                undo = new Snapshot
                {
                    Nodes = Nodes.Select(n => n is InlineShape ish ? ish.Clone(this) : n).ToList(),
                    Floating = Floating.Select(sh => sh.Clone(this)).ToList(),
                    Vars = Vars.Select(v => new Variable(this, v.Name, v.Value)).ToList(),
                };
        }

        private class Snapshot { public List<object> Nodes; public List<Shape> Floating; public List<Variable> Vars; }

        internal void Touch() { Saved = false; ChangeCount++; }

        /// <summary>Replaces [start,end) with the given nodes; positions after it move as in Word.</summary>
        internal void Replace(int start, int end, IList<object> items)
        {
            lock (Sync)
            {
                start = Math.Max(0, Math.Min(start, Nodes.Count));
                end = Math.Max(start, Math.Min(end, Nodes.Count));
                int delta = items.Count - (end - start);
                Nodes.RemoveRange(start, end - start);
                Nodes.InsertRange(start, items);
                foreach (Shape sh in Floating.ToList())
                {
                    if (sh.AnchorAt >= end) sh.AnchorAt += delta;
                    else if (sh.AnchorAt >= start) sh.AnchorAt = start;
                }
                foreach (Bookmark b in Marks)
                {
                    if (b.Start >= end) b.Start += delta; else if (b.Start > start) b.Start = start;
                    if (b.End >= end) b.End += delta; else if (b.End > start) b.End = start + items.Count;
                }
                Selection sel = ActiveWindow.Selection;
                if (sel.Start >= end) sel.SetRange(sel.Start + delta, sel.End + delta);
                else if (sel.End > start) sel.SetRange(Math.Min(sel.Start, start), start + items.Count);
            }
            Touch();
        }

        internal List<object> CopyContent(int start, int end)
        {
            lock (Sync)
            {
                List<object> content = new List<object>();
                for (int i = start; i < end && i < Nodes.Count; i++)
                    content.Add(Nodes[i] is InlineShape ish ? ish.Clone(null) : Nodes[i]);
                foreach (Shape sh in Floating.Where(sh => sh.AnchorAt >= start && sh.AnchorAt < Math.Max(end, start + 1)))
                    content.Add(sh.Clone(null));
                return content;
            }
        }

        internal void InsertContent(int pos, IList<object> content)
        {
            List<object> items = content.Where(o => !(o is Shape)).Select(o => o is InlineShape ish ? (object)ish.Clone(this) : o).ToList();
            Replace(pos, pos, items);
            lock (Sync)
                foreach (Shape sh in content.OfType<Shape>())
                {
                    Shape copy = sh.Clone(this);
                    copy.AnchorAt = pos;
                    Floating.Add(copy);
                }
        }

        /// <summary>The document as WordprocessingML, made from the model: paragraphs, runs,
        /// bookmarks at their positions, and each picture as a run whose docPr holds its alt text.</summary>
        public string WordOpenXML
        {
            get
            {
                lock (Sync)
                {
                    StringBuilder sb = new StringBuilder();
                    // The package holds only the document part, with no styles, relationships or
                    // image data. Each drawing carries just its docPr, so the result is far
                    // smaller than what Word returns.
                    sb.Append("<?xml version=\"1.0\" standalone=\"yes\"?><pkg:package xmlns:pkg=\"http://schemas.microsoft.com/office/2006/xmlPackage\"><pkg:part pkg:name=\"/word/document.xml\"><pkg:xmlData>");
                    sb.Append("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\"><w:body><w:p>");
                    StringBuilder text = new StringBuilder();
                    int picId = 0;
                    void FlushText()
                    {
                        if (text.Length == 0) return;
                        sb.Append("<w:r w:rsidR=\"00MS0001\"><w:t xml:space=\"preserve\">").Append(SecurityElement.Escape(text.ToString())).Append("</w:t></w:r>");
                        text.Clear();
                    }
                    void Picture(string kind, string name, string alt)
                    {
                        FlushText();
                        picId++;
                        sb.Append("<w:r w:rsidR=\"00MS0001\"><w:drawing><wp:").Append(kind).Append("><wp:docPr id=\"").Append(picId)
                          .Append("\" name=\"").Append(SecurityElement.Escape(name ?? "Picture " + picId))
                          .Append("\" descr=\"").Append(SecurityElement.Escape(alt ?? "")).Append("\"/></wp:").Append(kind).Append("></w:drawing></w:r>");
                    }
                    for (int i = 0; i <= Nodes.Count; i++)
                    {
                        foreach (Bookmark b in Marks.Where(b => b.End == i && b.Start < i)) { FlushText(); sb.Append("<w:bookmarkEnd w:id=\"").Append(b.Id).Append("\"/>"); }
                        foreach (Bookmark b in Marks.Where(b => b.Start == i))
                        {
                            FlushText();
                            sb.Append("<w:bookmarkStart w:id=\"").Append(b.Id).Append("\" w:name=\"").Append(SecurityElement.Escape(b.Name)).Append("\"/>");
                            if (b.End == i) sb.Append("<w:bookmarkEnd w:id=\"").Append(b.Id).Append("\"/>");
                        }
                        foreach (Shape sh in Floating.Where(sh => sh.AnchorAt == i)) Picture("anchor", sh.Name, sh.AlternativeText);
                        if (i == Nodes.Count) break;
                        if (Nodes[i] is InlineShape ish) Picture("inline", ish.ShapeName, ish.AlternativeText);
                        else if ((char)Nodes[i] == '\r') { FlushText(); sb.Append("</w:p><w:p>"); }
                        else text.Append((char)Nodes[i]);
                    }
                    FlushText();
                    sb.Append("</w:p></w:body></w:document></pkg:xmlData></pkg:part></pkg:package>");
                    return sb.ToString();
                }
            }
        }

        // The stand-in's own file: text, pictures and variables, one item a line.
        internal void Store(string path)
        {
            lock (Sync)
            {
                List<string> lines = new List<string> { "MsLilyStandInDocument 1" };
                foreach (object n in Nodes)
                    lines.Add(n is InlineShape ish ? "P " + ish.Serialize() : "C " + (int)(char)n);
                foreach (Shape sh in Floating) lines.Add("F " + sh.AnchorAt + " " + sh.Picture.Serialize());
                foreach (Variable v in Vars) lines.Add("V " + B64(v.Name) + " " + B64(v.Value));
                File.WriteAllLines(path, lines);
            }
        }

        internal void Load(string path)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0 || lines[0] != "MsLilyStandInDocument 1") throw new IOException("Not a document of this host: " + path);
            foreach (string line in lines.Skip(1))
            {
                string[] p = line.Split(' ');
                if (p[0] == "C") Nodes.Add((char)int.Parse(p[1]));
                else if (p[0] == "P") Nodes.Add(InlineShape.Deserialize(this, p, 1));
                else if (p[0] == "F") Floating.Add(new Shape(this, InlineShape.Deserialize(this, p, 2)) { AnchorAt = int.Parse(p[1]) });
                else if (p[0] == "V") Vars.Add(new Variable(this, UnB64(p[1]), UnB64(p[2])));
            }
        }

        internal static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
        internal static string UnB64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }

    public class Characters
    {
        private readonly Document doc;
        internal Characters(Document doc) { this.doc = doc; }
        public int Count => doc.Length;
    }

    public class Range
    {
        internal Range(Document doc, int start, int end)
        {
            Document = doc;
            int len = doc.Length;
            Start = Math.Max(0, Math.Min(start, len));
            End = Math.Max(Start, Math.Min(end, len));
        }

        public Document Document { get; }
        public virtual int Start { get; set; }
        public virtual int End { get; set; }
        public Application Application => Document.Application;
        public Range Duplicate => new Range(Document, Start, End);
        public Font Font => new Font(this);
        public PageSetup PageSetup => new PageSetup();
        public InlineShapes InlineShapes { get { Range r = Duplicate; return new InlineShapes(() => r); } }
        public ShapeRange ShapeRange
        {
            get
            {
                lock (Document.Sync)
                {
                    // As in Word, a collapsed range sees the shapes anchored at its paragraph position.
                    int s = Start, e = Math.Max(End, Start + 1);
                    return new ShapeRange(Document.Floating.Where(sh => sh.AnchorAt >= s && sh.AnchorAt < e).ToList());
                }
            }
        }

        public string Text
        {
            get { lock (Document.Sync) return Document.TextOf(Start, End); }
            set
            {
                List<object> items = Chars(value ?? "");
                int at = Start;
                Document.Replace(at, End, items);
                Start = at; End = at + items.Count;
            }
        }

        public virtual void Select() { Document.ActiveWindow.Selection.SetRange(Start, End); }

        /// <summary>Text as nodes: a line break is a paragraph mark, as in Word.</summary>
        private static List<object> Chars(string text) => text.Replace("\r\n", "\r").Replace('\n', '\r').Select(c => (object)c).ToList();

        public void InsertAfter(string Text)
        {
            List<object> items = Chars(Text);
            int start = Start, end = End;
            Document.Replace(end, end, items);
            Start = start; End = end + items.Count;
        }

        public void Collapse(ref object Direction)
        {
            // Any Direction other than wdCollapseStart, a missing one included, collapses to the
            // end. Word's default is wdCollapseStart.
            if (Direction is WdCollapseDirection d && d == WdCollapseDirection.wdCollapseStart) End = Start;
            else Start = End;
        }

        public int Expand(object Unit = null)
        {
            int s = Start, e = End;
            Bounds((WdUnits)(Unit ?? WdUnits.wdWord), ref s, ref e);
            int grown = (Start - s) + (e - End);
            Start = s; End = e;
            return grown;
        }

        public int EndOf(object Unit = null, object Extend = null)
        {
            int s = Start, e = End;
            Bounds((WdUnits)(Unit ?? WdUnits.wdWord), ref s, ref e);
            int moved = e - End;
            End = e;
            if (!(Extend is WdMovementType m && m == WdMovementType.wdExtend)) Start = e;
            return moved;
        }

        /// <summary>The word (or paragraph) before the start of this range.</summary>
        public Range Previous(object Unit = null, object Count = null)
        {
            // Count is ignored, so only one unit back is found. For the word unit at position 0 an
            // empty range comes back, where Word returns Nothing.
            string text = Document.Text;
            int p = Start;
            WdUnits unit = (WdUnits)(Unit ?? WdUnits.wdWord);
            if (unit == WdUnits.wdParagraph)
            {
                int s = p, e = p;
                Bounds(unit, ref s, ref e);
                int ps = Math.Max(0, s - 1), pe = ps;
                Bounds(unit, ref ps, ref pe);
                return new Range(Document, ps, pe);
            }
            while (p > 0 && char.IsWhiteSpace(text[p - 1])) p--;
            int ws = p;
            while (ws > 0 && !char.IsWhiteSpace(text[ws - 1])) ws--;
            return new Range(Document, ws, Start);
        }

        private void Bounds(WdUnits unit, ref int s, ref int e)
        {
            string text = Document.Text;
            if (unit == WdUnits.wdStory) { s = 0; e = text.Length; return; }
            if (unit == WdUnits.wdCharacter) { if (e == s && e < text.Length) e++; return; }
            Func<char, bool> inside = unit == WdUnits.wdParagraph ? (c => c != '\r') : (Func<char, bool>)(c => !char.IsWhiteSpace(c));
            while (s > 0 && inside(text[s - 1])) s--;
            while (e < text.Length && inside(text[e])) e++;
            if (e < text.Length && (unit == WdUnits.wdParagraph ? text[e] == '\r' : text[e] == ' ')) e++;
        }

        /// <summary>
        /// Copies to this host's own clipboard list, not the system clipboard. Other programs never
        /// see the content, and Paste reads only what this list holds.
        /// </summary>
        public void Copy() { Application.Clipboard = Document.CopyContent(Start, End); }

        public void Cut()
        {
            Copy();
            lock (Document.Sync) Document.Floating.RemoveAll(sh => sh.AnchorAt >= Start && sh.AnchorAt < Math.Max(End, Start + 1) && Application.Clipboard.OfType<Shape>().Any(c => c.Picture.Same(sh.Picture)));
            int at = Start;
            Document.Replace(at, End, new List<object>());
            Start = at; End = at;
        }

        public void Paste()
        {
            List<object> content = Application.Clipboard;
            int inline = content.Count(o => !(o is Shape));
            int at = Start;
            Document.Replace(at, End, new List<object>());
            Document.InsertContent(at, content);
            End = at + inline; Start = End;
        }
    }

    public class Selection : Range
    {
        private int start, end;
        internal Selection(Document doc) : base(doc, 0, 0) { }
        public override int Start { get { lock (Document.Sync) return start; } set => SetRange(value, Math.Max(value, end)); }
        public override int End { get { lock (Document.Sync) return end; } set => SetRange(Math.Min(start, value), value); }
        public Range Range => new Range(Document, Start, End);
        public override void Select() { }

        internal void SetRange(int s, int e)
        {
            lock (Document.Sync) { start = s; end = Math.Max(s, e); }
        }
    }

    public class Variable
    {
        internal Document Owner;
        internal Variable(Document owner, string name, string value) { Owner = owner; Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; set; }
        public void Delete() { lock (Owner.Sync) Owner.Vars.Remove(this); Owner.Touch(); }
    }

    public class Variables : IEnumerable
    {
        private readonly Document doc;
        internal Variables(Document doc) { this.doc = doc; }
        public int Count { get { lock (doc.Sync) return doc.Vars.Count; } }
        public IEnumerator GetEnumerator() { lock (doc.Sync) return doc.Vars.ToList().GetEnumerator(); }

        public Variable Add(string Name, object Value = null)
        {
            lock (doc.Sync)
            {
                if (doc.Vars.Any(v => v.Name == Name)) throw new ArgumentException("The Variable name already exists.");
                Variable v = new Variable(doc, Name, Convert.ToString(Value ?? ""));
                doc.Vars.Add(v);
                doc.Touch();
                return v;
            }
        }
    }

    public class Bookmark
    {
        private readonly Document doc;
        private static int ids;
        internal Bookmark(Document doc, string name, int start, int end) { this.doc = doc; Name = name; Start = start; End = end; Id = ++ids; }
        internal int Id;
        public string Name { get; }
        public int Start { get; internal set; }
        public int End { get; internal set; }
        public void Delete() { lock (doc.Sync) doc.Marks.Remove(this); }
    }

    public class Bookmarks
    {
        private readonly Document doc;
        internal Bookmarks(Document doc) { this.doc = doc; }
        public Bookmark Add(string Name, object Range = null)
        {
            Range r = Range as Range ?? doc.Range();
            lock (doc.Sync)
            {
                doc.Marks.RemoveAll(b => b.Name == Name);
                Bookmark b = new Bookmark(doc, Name, r.Start, r.End);
                doc.Marks.Add(b);
                return b;
            }
        }
    }

    public class WrapFormat
    {
        public float DistanceLeft { get; set; }
        public float DistanceRight { get; set; }
    }

    /// <summary>A picture in the text. Its PNG bytes are kept in memory; the file is not held open.</summary>
    public class InlineShape
    {
        internal Document Doc;
        internal byte[] Png;
        internal string ShapeName;
        private readonly int identity;
        private static int identities;

        internal InlineShape(Document doc, byte[] png)
        {
            Doc = doc;
            Png = png;
            identity = ++identities;
            using (MemoryStream ms = new MemoryStream(png))
            using (global::System.Drawing.Image img = global::System.Drawing.Image.FromStream(ms))
            {
                float dpiX = img.HorizontalResolution > 1 ? img.HorizontalResolution : 96f;
                float dpiY = img.VerticalResolution > 1 ? img.VerticalResolution : 96f;
                Width = img.Width * 72f / dpiX;
                Height = img.Height * 72f / dpiY;
            }
        }

        public string AlternativeText { get; set; } = "";
        /// <summary>
        /// Setting Width or Height changes only that value: LockAspectRatio is not honoured and the
        /// PNG bytes stay as they are. Word with LockAspectRatio on scales the other side too.
        /// </summary>
        public float Width { get; set; }
        public float Height { get; set; }
        public Microsoft.Office.Core.MsoTriState LockAspectRatio { get; set; }
        /// <summary>Vertical offset in points, set through Font.Position.</summary>
        public int Position { get; internal set; }
        public byte[] PngBytes => Png;

        internal int Index { get { lock (Doc.Sync) return Doc.Nodes.IndexOf(this); } }
        public Range Range { get { int i = Index; return new Range(Doc, i, i + 1); } }
        public void Select() { Range.Select(); }
        public void Delete() { int i = Index; Doc.Replace(i, i + 1, new List<object>()); }

        public Shape ConvertToShape()
        {
            int i = Index;
            Shape sh = new Shape(Doc, this) { AnchorAt = i };
            Doc.Replace(i, i + 1, new List<object>());
            lock (Doc.Sync) Doc.Floating.Add(sh);
            return sh;
        }

        internal bool Same(InlineShape other) => other.identity == identity;

        internal InlineShape Clone(Document doc)
        {
            InlineShape c = (InlineShape)MemberwiseClone();
            c.Doc = doc;
            return c;
        }

        internal string Serialize() => string.Join(" ", Convert.ToBase64String(Png), Document.B64(AlternativeText), Document.B64(ShapeName), Position);

        internal static InlineShape Deserialize(Document doc, string[] p, int at)
        {
            InlineShape ish = new InlineShape(doc, Convert.FromBase64String(p[at]));
            ish.AlternativeText = Document.UnB64(p[at + 1]);
            string name = Document.UnB64(p[at + 2]);
            ish.ShapeName = name.Length > 0 ? name : null;
            ish.Position = int.Parse(p[at + 3]);
            return ish;
        }
    }

    public class InlineShapes : IEnumerable
    {
        private readonly Func<Range> range;
        internal InlineShapes(Func<Range> range) { this.range = range; }

        private List<InlineShape> Items()
        {
            Range r = range();
            lock (r.Document.Sync)
            {
                List<InlineShape> list = new List<InlineShape>();
                for (int i = r.Start; i < r.End && i < r.Document.Nodes.Count; i++)
                    if (r.Document.Nodes[i] is InlineShape ish) list.Add(ish);
                // A collapsed selection right before a picture does not hold it; one over it does.
                return list;
            }
        }

        public int Count => Items().Count;
        public InlineShape this[int index] => Items()[index - 1];
        public IEnumerator GetEnumerator() => Items().GetEnumerator();

        /// <summary>
        /// LinkToFile and SaveWithDocument are ignored: the file's bytes are always read in and
        /// kept with the document.
        /// </summary>
        public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
        {
            Range at = Range as Range ?? range();
            InlineShape ish = new InlineShape(at.Document, File.ReadAllBytes(FileName));
            at.Document.Replace(at.Start, at.End, new List<object> { ish });
            return ish;
        }
    }

    /// <summary>A floating picture, anchored at a position in the text.</summary>
    public class Shape
    {
        internal Document Doc;
        internal InlineShape Picture;
        internal int AnchorAt;

        internal Shape(Document doc, InlineShape picture) { Doc = doc; Picture = picture; }

        public string AlternativeText { get => Picture.AlternativeText; set { Picture.AlternativeText = value; Doc?.Touch(); } }
        public string Name { get => Picture.ShapeName ?? "Picture " + (Doc?.Floating.IndexOf(this) + 1); set => Picture.ShapeName = value; }
        public WrapFormat WrapFormat { get; } = new WrapFormat();
        public WdRelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
        public WdRelativeVerticalPosition RelativeVerticalPosition { get; set; }
        public Microsoft.Office.Core.MsoTriState LockAspectRatio { get; set; }
        public float Width => Picture.Width;
        public float Height => Picture.Height;
        public byte[] PngBytes => Picture.Png;
        public Range Anchor => new Range(Doc, AnchorAt, AnchorAt);
        public void Delete() { lock (Doc.Sync) Doc.Floating.Remove(this); Doc.Touch(); }

        public InlineShape ConvertToInlineShape()
        {
            lock (Doc.Sync) Doc.Floating.Remove(this);
            Picture.Doc = Doc;
            Doc.Replace(AnchorAt, AnchorAt, new List<object> { Picture });
            return Picture;
        }

        /// <summary>
        /// Only collapses the selection at the anchor, where Word selects the shape itself.
        /// </summary>
        public void Select() { Doc.ActiveWindow.Selection.SetRange(AnchorAt, AnchorAt); }

        internal Shape Clone(Document doc) => new Shape(doc, Picture.Clone(doc)) { AnchorAt = AnchorAt };
    }

    public class Shapes : IEnumerable
    {
        private readonly Document doc;
        internal Shapes(Document doc) { this.doc = doc; }
        public int Count { get { lock (doc.Sync) return doc.Floating.Count; } }
        public Shape this[object index] { get { lock (doc.Sync) return doc.Floating[Convert.ToInt32(index) - 1]; } }
        public IEnumerator GetEnumerator() { lock (doc.Sync) return doc.Floating.ToList().GetEnumerator(); }

        /// <summary>
        /// Left, Top, Width and Height are ignored. The shape keeps the picture's own size and is
        /// anchored at the start of Anchor or, with none, at the start of the document.
        /// </summary>
        public Shape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Left = null, object Top = null, object Width = null, object Height = null, object Anchor = null)
        {
            Range at = Anchor as Range ?? doc.Range(0, 0);
            Shape sh = new Shape(doc, new InlineShape(doc, File.ReadAllBytes(FileName))) { AnchorAt = at.Start };
            lock (doc.Sync) doc.Floating.Add(sh);
            doc.Touch();
            return sh;
        }
    }

    public class ShapeRange : IEnumerable
    {
        private readonly List<Shape> shapes;
        internal ShapeRange(List<Shape> shapes) { this.shapes = shapes; }
        public int Count => shapes.Count;
        public IEnumerator GetEnumerator() => shapes.GetEnumerator();
    }
}
