// Stand-in for the host program (Word with the VSTO runtime): loads the add-in as VSTO does and
// shows one plain window per document, with a toolbar built from the add-in's ribbon XML, the
// document's text and pictures, and the add-in's task panes docked at the right.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;

namespace WordStandIn
{
    public static class Host
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string dll = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MsLily.dll");
            Session session = Session.Start(Assembly.LoadFrom(dll), true);
            Application.Run(session.MainContext);
            return 0;
        }
    }

    /// <summary>The running host: Word's Application, the loaded add-in, its ribbon and windows.</summary>
    public class Session
    {
        public Word.Application App { get; private set; }
        public Microsoft.Office.Tools.AddInBase AddIn { get; private set; }
        public IRibbonExtensibility Ribbon { get; private set; }
        public object Automation;
        public XDocument RibbonXml { get; private set; }
        public readonly List<DocumentWindow> Windows = new List<DocumentWindow>();
        public readonly ApplicationContext MainContext = new ApplicationContext();
        private Microsoft.Office.Tools.Word.ApplicationFactory factory;
        private bool showWindows;
        private bool stopped;

        /// <summary>Opens a blank document, then loads the add-in: the class marked StartupObject,
        /// constructed with (ApplicationFactory, IServiceProvider), run through its lifecycle.</summary>
        public static Session Start(Assembly addin, bool showWindows)
        {
            Session s = new Session { App = new Word.Application(), showWindows = showWindows };
            s.App.CommandRunner = s.RunCommand;
            s.factory = new Microsoft.Office.Tools.Word.ApplicationFactory(s.App);
            s.App.WindowActivate += (d, w) => s.WindowFor(w);
            s.App.NewDocument();
            Type type = addin.GetTypes().First(t => t.GetCustomAttributes(typeof(Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute), false).Length > 0);
            // The add-in is built with a null IServiceProvider, whereas the VSTO runtime hands it
            // a real service provider.
            s.AddIn = (Microsoft.Office.Tools.AddInBase)Activator.CreateInstance(type, s.factory, (IServiceProvider)null);
            s.Ribbon = s.AddIn.Load(out s.Automation);
            s.factory.TaskPanes.Added += (o, pane) => s.WindowFor(pane.Window as Word.Window)?.DockPane(pane);
            foreach (Microsoft.Office.Tools.CustomTaskPane pane in Enumerable.Range(0, s.factory.TaskPanes.Count).Select(i => s.factory.TaskPanes[i]))
                s.WindowFor(pane.Window as Word.Window)?.DockPane(pane);
            string xml = s.Ribbon?.GetCustomUI("Microsoft.Word.Document");
            s.RibbonXml = xml == null ? null : XDocument.Parse(xml);
            Call(s.Ribbon, s.RibbonXml?.Root?.Attribute("onLoad")?.Value, new RibbonUI(s));
            foreach (DocumentWindow w in s.Windows) w.BuildToolbar();
            return s;
        }

        /// <summary>The window of a Word window, made on first need.</summary>
        public DocumentWindow WindowFor(Word.Window window)
        {
            if (window == null) return null;
            DocumentWindow w = Windows.FirstOrDefault(x => x.WordWindow == window);
            if (w != null) return w;
            w = new DocumentWindow(this, window);
            Windows.Add(w);
            if (factory?.TaskPanes != null)
                foreach (Microsoft.Office.Tools.CustomTaskPane pane in factory.TaskPanes.ForWindow(window)) w.DockPane(pane);
            if (RibbonXml != null) w.BuildToolbar();
            if (showWindows) w.Show();
            return w;
        }

        internal void Closed(DocumentWindow w)
        {
            Windows.Remove(w);
            if (Windows.Count == 0) Stop();
        }

        /// <summary>Shuts the add-in down as Word does on exit.</summary>
        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            AddIn.Unload();
            MainContext.ExitThread();
        }

        /// <summary>Runs a built-in command: the add-in's repurposed one first, then the built-in unless cancelled.</summary>
        public void RunCommand(string idMso)
        {
            XElement command = RibbonXml?.Descendants().FirstOrDefault(e => e.Name.LocalName == "command" && (string)e.Attribute("idMso") == idMso);
            bool cancel = false;
            if (command != null)
            {
                object[] args = { new RibbonControl(idMso), false };
                Call(Ribbon, (string)command.Attribute("onAction"), args);
                cancel = (bool)args[1];
            }
            if (cancel || App.Selection == null) return;
            // Only Copy, Cut and Paste do anything once the repurposed callback has run. Any other
            // built-in command that Word would carry out does nothing here.
            if (idMso == "Copy") App.Selection.Copy();
            else if (idMso == "Cut") App.Selection.Cut();
            else if (idMso == "Paste") App.Selection.Paste();
        }

        /// <summary>Calls a ribbon callback by name, as Office does.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            if (target == null || string.IsNullOrEmpty(method)) return null;
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            // A callback name with no public instance method throws MissingMethodException here.
            // Office by default ignores such a failure and reports it only when add-in user
            // interface errors are set to be shown.
            if (m == null) throw new MissingMethodException(target.GetType().Name, method);
            return m.Invoke(target, args);
        }

        public object Callback(string method, string id) => Call(Ribbon, method, new RibbonControl(id));

        /// <summary>Moves a picture to another document, dropped at its selection, as Word's drag and drop does.</summary>
        public void MovePicture(Word.InlineShape picture, Word.Document target)
        {
            picture.Range.Copy();
            picture.Delete();
            target.Activate();
            int at = target.ActiveWindow.Selection.Start;
            target.Range(at, at).Paste();
            target.Range(at, at + 1).Select();
        }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id) { Id = id; }
        public string Id { get; }
    }

    internal class RibbonUI : IRibbonUI
    {
        private readonly Session session;
        public RibbonUI(Session session) { this.session = session; }
        public void Invalidate() { foreach (DocumentWindow w in session.Windows) w.BuildToolbar(); }
    }

    /// <summary>One document's window: toolbar, text, pictures, task panes.</summary>
    public class DocumentWindow : Form
    {
        private readonly Session session;
        public Word.Window WordWindow { get; }
        public readonly ToolStrip Toolbar = new ToolStrip();
        public readonly TextBox View = new TextBox { Multiline = true, ReadOnly = true, BackColor = SystemColors.Window, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, HideSelection = false };
        public readonly FlowLayoutPanel Pictures = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 160, AutoScroll = true, BorderStyle = BorderStyle.FixedSingle };
        public readonly Panel PaneArea = new Panel { Dock = DockStyle.Right, Width = 420, Visible = false };
        public readonly ContextMenuStrip TextMenu = new ContextMenuStrip();
        private readonly Timer timer = new Timer { Interval = 100 };
        private int renderedChange = -1, modelStart = -1, modelEnd = -1, viewStart = -1, viewLength = -1;
        private const char PictureMark = '\u25A3';

        internal DocumentWindow(Session session, Word.Window window)
        {
            this.session = session;
            WordWindow = window;
            Text = window.Document.Name + " - Word stand-in";
            Size = new Size(1100, 760);
            AllowDrop = true;
            Controls.Add(View);
            Controls.Add(Pictures);
            Controls.Add(PaneArea);
            Controls.Add(Toolbar);
            View.KeyPress += OnKeyPress;
            View.KeyDown += OnKeyDown;
            View.DoubleClick += (o, e) => { Sync(); session.App.RaiseDoubleClick(); };
            View.ContextMenu = null;
            View.ContextMenuStrip = TextMenu;
            TextMenu.Opening += (o, e) => { Sync(); e.Cancel = session.App.RaiseRightClick(); };
            Activated += (o, e) => session.App.Activate(WordWindow);
            DragEnter += (o, e) => e.Effect = e.Data.GetDataPresent(typeof(Word.InlineShape)) ? DragDropEffects.Move : DragDropEffects.None;
            DragDrop += (o, e) => session.MovePicture((Word.InlineShape)e.Data.GetData(typeof(Word.InlineShape)), WordWindow.Document);
            FormClosing += (o, e) => { if (WordWindow.Document.Application.Documents.Cast<Word.Document>().Contains(WordWindow.Document)) e.Cancel = !CloseDocument(); };
            FormClosed += (o, e) => session.Closed(this);
            timer.Tick += (o, e) => Sync();
            timer.Start();
            Render();
        }

        public void DockPane(Microsoft.Office.Tools.CustomTaskPane pane)
        {
            pane.Control.Dock = DockStyle.Fill;
            PaneArea.Controls.Add(pane.Control);
            PaneArea.Visible = pane.Visible;
            pane.VisibleChanged += (o, e) => PaneArea.Visible = pane.Visible;
        }

        /// <summary>The toolbar: the host's own commands, then the ribbon's tab controls.</summary>
        public void BuildToolbar()
        {
            Toolbar.Items.Clear();
            TextMenu.Items.Clear();
            Toolbar.Items.Add("New", null, (o, e) => session.App.NewDocument());
            Toolbar.Items.Add("Open", null, (o, e) => OpenDocument());
            Toolbar.Items.Add("Save", null, (o, e) => SaveDocument());
            Toolbar.Items.Add("Close", null, (o, e) => Close());
            foreach (string cmd in new[] { "Copy", "Cut", "Paste" })
            {
                Toolbar.Items.Add(cmd, null, (o, e) => { Sync(); session.RunCommand(cmd); });
                TextMenu.Items.Add(cmd, null, (o, e) => session.RunCommand(cmd));
            }
            Toolbar.Items.Add(new ToolStripSeparator());
            XDocument xml = session.RibbonXml;
            if (xml == null) return;
            // Buttons and dynamic menus from every tab go onto one flat toolbar, with no tabs or
            // groups, and other control kinds are skipped. Office instead draws the ribbon's full
            // layout.
            foreach (XElement e in xml.Descendants().Where(x => x.Name.LocalName == "tab").Descendants())
            {
                string label = (string)e.Attribute("label") ?? (string)e.Attribute("id");
                if (e.Name.LocalName == "button")
                {
                    ToolStripButton b = new ToolStripButton(label) { Name = (string)e.Attribute("id") };
                    if (e.Attribute("getImage") != null)
                    {
                        b.Image = session.Callback((string)e.Attribute("getImage"), b.Name) as Image;
                        b.TextImageRelation = TextImageRelation.ImageBeforeText;
                    }
                    string action = (string)e.Attribute("onAction");
                    b.Click += (o, ev) => { Sync(); session.Callback(action, b.Name); };
                    Toolbar.Items.Add(b);
                }
                else if (e.Name.LocalName == "dynamicMenu")
                {
                    ToolStripDropDownButton menu = new ToolStripDropDownButton(label) { Name = (string)e.Attribute("id") };
                    // getContent is called once, when the toolbar is built, rather than when the
                    // menu drops down as in Office. Changed content therefore shows only after
                    // Invalidate rebuilds the toolbars.
                    XDocument content = XDocument.Parse((string)session.Callback((string)e.Attribute("getContent"), menu.Name));
                    foreach (XElement item in content.Root.Elements())
                    {
                        if (item.Name.LocalName == "menuSeparator") { menu.DropDownItems.Add(new ToolStripSeparator()); continue; }
                        string id = (string)item.Attribute("id"), action = (string)item.Attribute("onAction");
                        menu.DropDownItems.Add(new ToolStripMenuItem((string)item.Attribute("label"), null, (o, ev) => { Sync(); session.Callback(action, id); }) { Name = id });
                    }
                    Toolbar.Items.Add(menu);
                }
            }
            // Items of every contextMenu element go into the one text menu, whatever its idMso.
            // Office adds them only to the named built-in context menu.
            foreach (XElement e in xml.Descendants().Where(x => x.Name.LocalName == "contextMenu").Elements())
            {
                string id = (string)e.Attribute("id"), action = (string)e.Attribute("onAction");
                TextMenu.Items.Add(new ToolStripMenuItem((string)e.Attribute("label"), null, (o, ev) => session.Callback(action, id)) { Name = id });
            }
        }

        private void OpenDocument()
        {
            using (OpenFileDialog d = new OpenFileDialog { Filter = "Stand-in documents|*.wsd|All files|*.*" })
                if (d.ShowDialog(this) == DialogResult.OK) session.App.Open(d.FileName);
        }

        private void SaveDocument()
        {
            Word.Document doc = WordWindow.Document;
            string path = doc.FullName;
            if (!Path.IsPathRooted(path))
                using (SaveFileDialog d = new SaveFileDialog { Filter = "Stand-in documents|*.wsd", FileName = doc.Name + ".wsd" })
                {
                    if (d.ShowDialog(this) != DialogResult.OK) return;
                    path = d.FileName;
                }
            session.App.Save(doc, path);
            Text = doc.Name + " - Word stand-in";
        }

        private bool CloseDocument() => session.App.Close(WordWindow.Document);

        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
            // Control characters other than Enter, Tab among them, are swallowed without typing
            // anything, where Word would insert a tab. Enter goes in as a paragraph mark.
            if (char.IsControl(e.KeyChar) && e.KeyChar != '\r') return;
            Sync();
            Word.Selection sel = WordWindow.Selection;
            int at = sel.Start;
            WordWindow.Document.Range(sel.Start, sel.End).Text = e.KeyChar.ToString();
            sel.SetRange(at + 1, at + 1);
            Sync();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            Sync();
            Word.Selection sel = WordWindow.Selection;
            if (e.Control && (e.KeyCode == Keys.C || e.KeyCode == Keys.X || e.KeyCode == Keys.V))
            {
                session.RunCommand(e.KeyCode == Keys.C ? "Copy" : e.KeyCode == Keys.X ? "Cut" : "Paste");
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
            {
                int s = sel.Start, end = sel.End;
                if (s == end) { if (e.KeyCode == Keys.Back) s = Math.Max(0, s - 1); else end = Math.Min(WordWindow.Document.Length, end + 1); }
                WordWindow.Document.Range(s, end).Text = "";
                sel.SetRange(s, s);
                e.SuppressKeyPress = true;
            }
            Sync();
        }

        // Model position to view position: each paragraph mark shows as a line break of two characters.
        private int ToView(string text, int pos) => pos + text.Take(Math.Min(pos, text.Length)).Count(c => c == '\r');
        private int ToModel(string text, int pos)
        {
            int model = 0, view = 0;
            while (model < text.Length && view < pos) { view += text[model] == '\r' ? 2 : 1; model++; }
            return model;
        }

        /// <summary>Keeps the view and the model in step: redraws on a change, else passes selection moves both ways.</summary>
        public void Sync()
        {
            Word.Document doc = WordWindow.Document;
            if (doc.Closed) { Close(); return; }
            string text = doc.Text;
            if (doc.ChangeCount != renderedChange) { Render(); return; }
            Word.Selection sel = WordWindow.Selection;
            if (sel.Start != modelStart || sel.End != modelEnd) { ShowSelection(text); return; }
            if (View.SelectionStart != viewStart || View.SelectionLength != viewLength)
            {
                int s = ToModel(text, View.SelectionStart), e = ToModel(text, View.SelectionStart + View.SelectionLength);
                sel.SetRange(s, e);
                modelStart = s; modelEnd = e; viewStart = View.SelectionStart; viewLength = View.SelectionLength;
            }
        }

        private void ShowSelection(string text)
        {
            Word.Selection sel = WordWindow.Selection;
            modelStart = sel.Start; modelEnd = sel.End;
            viewStart = ToView(text, modelStart);
            viewLength = ToView(text, modelEnd) - viewStart;
            View.Select(viewStart, viewLength);
            viewStart = View.SelectionStart; viewLength = View.SelectionLength;
            foreach (PictureBox p in Pictures.Controls.OfType<PictureBox>())
                p.BorderStyle = p.Tag is Word.InlineShape ish && ish.Range.Start >= modelStart && ish.Range.End <= modelEnd && modelEnd > modelStart ? BorderStyle.Fixed3D : BorderStyle.None;
        }

        /// <summary>Draws the text (one mark per picture) and the pictures in order beside it.</summary>
        public void Render()
        {
            Word.Document doc = WordWindow.Document;
            renderedChange = doc.ChangeCount;
            string text = doc.Text;
            View.Text = string.Concat(text.Select((c, i) => c == '\r' ? "\r\n" : doc.Range(i, i + 1).InlineShapes.Count > 0 ? PictureMark.ToString() : c.ToString()));
            foreach (Control c in Pictures.Controls.Cast<Control>().ToList()) { Pictures.Controls.Remove(c); c.Dispose(); }
            foreach (Word.InlineShape ish in doc.InlineShapes) Pictures.Controls.Add(PictureOf(ish, ish.PngBytes, ish.AlternativeText));
            foreach (Word.Shape sh in doc.Shapes) Pictures.Controls.Add(PictureOf(sh, sh.PngBytes, "floating: " + sh.AlternativeText));
            ShowSelection(text);
        }

        private PictureBox PictureOf(object shape, byte[] png, string tip)
        {
            PictureBox box = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(200, 120), Tag = shape, Margin = new Padding(4) };
            using (MemoryStream ms = new MemoryStream(png)) box.Image = new Bitmap(Image.FromStream(ms));
            new ToolTip().SetToolTip(box, tip);
            box.Click += (o, e) => { if (shape is Word.InlineShape ish) ish.Select(); else ((Word.Shape)shape).Select(); Sync(); };
            box.DoubleClick += (o, e) => session.App.RaiseDoubleClick();
            box.MouseMove += (o, e) => { if (e.Button == MouseButtons.Left && shape is Word.InlineShape ish) DoDragDrop(new DataObject(typeof(Word.InlineShape).FullName, ish), DragDropEffects.Move); };
            return box;
        }
    }
}
