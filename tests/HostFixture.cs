using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WordStandIn;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("MsLily.Tests.ByName", "MsLily.Tests")]

namespace MsLily.Tests
{
    /// <summary>The host with the add-in loaded once (the add-in's Globals are write-once), on its own UI thread.</summary>
    public class HostFixture : IDisposable
    {
        public static readonly string LilyPond = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/lilypond.exe"));
        public Session Session;
        /// <summary>The message boxes shown while the host started.</summary>
        public readonly List<string> StartBoxes = new List<string>();
        /// <summary>The Settings dialog's log, as opened right after the start.</summary>
        public string StartLog;
        private SynchronizationContext ui;
        private readonly Thread thread;

        public HostFixture()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MsLily\Free");
            key.DeleteValue("First Run", false);
            key.SetValue("Lilypond - Path", LilyPond);
            key.Close();
            ManualResetEvent ready = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ui = SynchronizationContext.Current;
                System.Windows.Forms.Timer answer = AnswerTimer(StartBoxes, DialogResult.OK);
                Session = Session.Start(typeof(MsLilyAddIn).Assembly, false);
                answer.Dispose();
                ((MsLilyAddIn)Session.AddIn).ShowSettingsDialog();
                StartLog = ((MsLilyAddIn)Session.AddIn).winsettings.Controls.Find("textboxLog", true)[0].Text;
                ((MsLilyAddIn)Session.AddIn).HideSettingsDialog();
                ready.Set();
                Application.Run(Session.MainContext);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
        }

        public MsLilyAddIn AddIn => (MsLilyAddIn)Session.AddIn;

        /// <summary>Runs f on the UI thread.</summary>
        public T Ui<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            ui.Send(_ => { try { result = f(); } catch (Exception e) { error = e; } }, null);
            if (error != null) throw new Exception(error.Message, error);
            return result;
        }

        public void Ui(Action a) => Ui(() => { a(); return 0; });

        /// <summary>Runs f on the UI thread, answering each modal box it shows; returns the boxes' texts.</summary>
        public List<string> Answering(Action a, DialogResult answer = DialogResult.OK)
        {
            List<string> seen = new List<string>();
            Ui(() =>
            {
                System.Windows.Forms.Timer t = AnswerTimer(seen, answer);
                try { a(); } finally { t.Dispose(); }
            });
            return seen;
        }

        private static System.Windows.Forms.Timer AnswerTimer(List<string> seen, DialogResult answer)
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    seen.Add(f.Text + ": " + Texts(f));
                    f.DialogResult = answer;
                    f.Close();
                }
            };
            t.Start();
            return t;
        }

        // Mono's message box draws its text, keeping it in a field of its own.
        private static string Texts(Control c) => c.Text + " " + string.Join(" ", c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(c))) + " " + string.Join(" ", c.Controls.Cast<Control>().Select(Texts));

        /// <summary>Waits, while the UI thread runs, until the condition holds or the time is up.</summary>
        public bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            for (int waited = 0; waited < ms; waited += 50)
            {
                if (Ui(condition)) return true;
                Thread.Sleep(50);
            }
            return Ui(condition);
        }

        public MsLilyDoc Panel(Microsoft.Office.Interop.Word.Document doc) => Ui(() =>
        {
            MsLilyDoc found = null;
            AddIn.FindMsLilyDoc(doc, ref found);
            return found;
        });

        /// <summary>Raises a control's Click as a user's click does (the host keeps its windows hidden here).</summary>
        public static void Click(Control c) => typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });

        public static Control Find(Control root, string name) => root.Controls.Find(name, true)[0];

        /// <summary>Clicks the named control, answering the boxes it shows.</summary>
        public List<string> Click(Control root, string name) => Answering(() => Click(Find(root, name)));

        /// <summary>A new document window, holding the text, and its panel.</summary>
        public (Microsoft.Office.Interop.Word.Document doc, MsLilyDoc panel) NewDocument(string text = "")
        {
            Microsoft.Office.Interop.Word.Document doc = Ui(() => Session.App.NewDocument());
            Ui(() => doc.Range(0, 0).InsertAfter(text));
            return (doc, Panel(doc));
        }

        public void Dispose() { }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture> { }

    /// <summary>Runs a class's tests in name order. Classes run in source file order, so the shutdown test's file comes last.</summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
            => testCases.OrderBy(t => t.TestMethod.Method.Name);
    }
}
