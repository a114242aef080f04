/*
 * Checks add-in startup in the shared host: the ribbon returned on load, the startup message and
 * log, a task pane for each document window, and LilyPond path checking. Most assertions read
 * state that the fixture recorded when the host started. The last test switches msl_Disabled on
 * and off and leaves it false, so later tests in the collection run enabled.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    [Collection("host")]
    public class StartTests
    {
        private readonly HostFixture host;
        public StartTests(HostFixture host) { this.host = host; }

        [Fact]
        public void Load_HandsBackRibbonWithTheEightSamples()
        {
            MsLilyRibbon ribbon = Assert.IsType<MsLilyRibbon>(host.Session.Ribbon);
            string[] names = host.Ui(() => ribbon.Templates().Select(t => t.name).ToArray());
            Assert.Equal(8, names.Length);
            Assert.Equal("Staff", names[0]);
            Assert.Equal("Melody Line with Changes", names[7]);
        }

        [Fact]
        public void Start_FindsLilyPond_AndEachDocumentWindowGetsItsPanel()
        {
            Assert.False(host.AddIn.msl_Disabled);
            Assert.Contains(host.StartBoxes, b => b.Contains("Thanks for trying MsLily Free!"));
            Assert.Contains("Running on Microsoft Word Version 16.0", host.StartLog);
            Assert.Contains("Ok! Found GNU LilyPond 2", host.StartLog);
            // A second window must get its own pane, and no second welcome box may appear.
            Word.Document second = host.Ui(() => host.Session.App.NewDocument());
            Assert.True(host.Ui(() => host.AddIn.CheckPanelCount()));
            Assert.Single(host.StartBoxes);
            MsLilyDoc panel = host.Panel(second);
            Assert.True(host.Ui(() => panel.pane.Visible));
            // A new pane starts with the simple template and staff size 22.
            Assert.Equal(host.AddIn.msl_LyTemplate_Simple, host.Ui(() => panel.textboxCode.Text));
            Assert.Equal("22", host.Ui(() => panel.comboboxStaffSize.Text));
            host.Ui(() => second.Close());
            // After closing, the count is checked through WaitFor rather than a single call.
            Assert.True(host.WaitFor(() => host.AddIn.CheckPanelCount()));
        }

        [Fact]
        public void CheckLilyPondPath_RefusesOtherNamesAndMissingFiles_AndInsertIsRefusedWhileDisabled()
        {
            string other = Path.Combine(Path.GetTempPath(), "lilypond");
            // The file name must be lilypond.exe, so a file named only lilypond is refused and the
            // refusal is logged.
            Assert.False(host.Ui(() => host.AddIn.CheckLilyPondPath(other)));
            Assert.Contains("not lilypond.exe", host.AddIn.GetLog());

            bool found = true;
            var boxes = host.Answering(() => found = host.AddIn.CheckLilyPondPath("/nonexistent/lilypond.exe"));
            // The flag is read and then reset before any assertion, so a failure here cannot leave
            // the add-in disabled for later tests.
            bool disabled = host.AddIn.msl_Disabled;
            host.AddIn.msl_Disabled = false;
            Assert.False(found);
            Assert.Contains(boxes, b => b.Contains("could not find LilyPond"));
            Assert.True(disabled);
            // This disables the add-in on purpose to show that Insert is refused; the finally
            // block clears the flag again.
            host.AddIn.msl_Disabled = true;

            MsLilyDoc panel = host.Panel(host.Session.App.ActiveDocument);
            bool inserted = true;
            try { boxes = host.Answering(() => inserted = panel.OnPanelButtonInsert()); }
            finally { host.AddIn.msl_Disabled = false; }
            Assert.False(inserted);
            Assert.Contains(boxes, b => b.Contains("isn't working"));
        }
    }
}
