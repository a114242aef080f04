/*
 * Checks how the add-in keeps per-document data in Word document variables. It covers the GUID and
 * storage-version variables written on save, the upgrade of version-one data under each upgrade
 * preference, and the panel's life alongside its document. It also covers the Settings dialog and
 * its log-tab buttons. Every test runs on the single add-in in the shared "host" fixture: work on
 * the UI thread goes through host.Ui, and modal boxes are answered by host.Answering or
 * host.Click, which return the boxes' texts. Because add-in settings live on that shared instance,
 * tests that change them set them back so later tests see the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    /// <summary>
    /// The "host" collection gives this class the same HostFixture, and so the same loaded add-in,
    /// as the other test classes. The assembly turns off parallel runs, and ByName runs the tests
    /// in method-name order.
    /// </summary>
    [Collection("host")]
    public class DocumentTests
    {
        private readonly HostFixture host;
        public DocumentTests(HostFixture host) { this.host = host; }

        /// <summary>
        /// Encodes a string's UTF-8 bytes as Base64, the form in which VersionOneFile writes a
        /// variable's name and value.
        /// </summary>
        private static string B64(string s) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));

        /// <summary>
        /// Each call writes a new temp .wsd file under a fresh GUID name, so each Open gets its own
        /// document. That document holds only the old-style variable "MSLily_DocGUID" = "_old" and
        /// no storage-version variable.
        /// </summary>
        private string VersionOneFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wsd");
            // The "V" line carries one variable, its name and its value each Base64-encoded and
            // separated by a space.
            File.WriteAllLines(path, new[] { "MsLilyStandInDocument 1", "C 120", "V " + B64("MSLily_DocGUID") + " " + B64("_old") });
            return path;
        }

        [Fact]
        public void SavedDocument_GetsGuidAndVersion_AndOpenedAgainItsPictureLoadsItsCode()
        {
            // Inserting a picture before saving gives the saved document something whose code must
            // come back after reopening.
            var (doc, panel) = host.NewDocument();
            host.Ui(() => panel.textboxCode.Text = "g4 a b");
            host.Click(panel.panelControls, "buttonInsert");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wsd");
            // Save is what writes the storage version "2" and a GUID starting with "_", so these
            // checks come after it.
            host.Ui(() => host.Session.App.Save(doc, path));
            Assert.Equal("2", host.Ui(() => panel.GetVarValue("MsLily_DataStorageVersion")));
            Assert.StartsWith("_", host.Ui(() => panel.GetVarValue("MsLily_DocGUID")));
            host.Ui(() => doc.Close());

            Word.Document opened = host.Ui(() => host.Session.App.Open(path));
            // The reopened document gets a panel of its own, looked up through the add-in by
            // document.
            MsLilyDoc again = host.Panel(opened);
            host.Ui(() => opened.InlineShapes[1].Select());
            // The code reaches the editor only after the selection change is handled, not during
            // Select. The test therefore polls with WaitFor, which by default waits up to 5000 ms
            // in 50 ms steps.
            Assert.True(host.WaitFor(() => again.textboxCode.Text == "g4 a b"));
        }

        [Fact]
        public void OpeningVersionOneData_UpgradesWithAlwaysOrYes_AndDisablesWithNever()
        {
            // With AlwaysUpgrade, opening converts without asking. "_old" moves from
            // "MSLily_DocGUID" to "MsLily_DocGUID" (the names differ only in the case of the
            // second L), the old name is removed, and version "2" is added.
            host.AddIn.msl_UserDataUpgradePreference = DocDataUpgradePreference.AlwaysUpgrade;
            Word.Document doc = host.Ui(() => host.Session.App.Open(VersionOneFile()));
            MsLilyDoc panel = host.Panel(doc);
            Assert.Equal("_old", host.Ui(() => panel.GetVarValue("MsLily_DocGUID")));
            Assert.False(host.Ui(() => panel.VarExists("MSLily_DocGUID")));
            Assert.Equal("2", host.Ui(() => panel.GetVarValue("MsLily_DataStorageVersion")));

            host.AddIn.msl_UserDataUpgradePreference = DocDataUpgradePreference.Ask;
            // With Ask, Open runs inside Answering so the "Update document data?" box is answered
            // Yes. doc is reassigned inside the lambda, on the UI thread.
            var boxes = host.Answering(() => doc = host.Session.App.Open(VersionOneFile()), DialogResult.Yes);
            Assert.Contains(boxes, b => b.Contains("Update document data?"));
            Assert.Equal("_old", host.Ui(() => host.Panel(doc).GetVarValue("MsLily_DocGUID")));

            host.AddIn.msl_UserDataUpgradePreference = DocDataUpgradePreference.NeverUpgrade;
            doc = host.Ui(() => host.Session.App.Open(VersionOneFile()));
            panel = host.Panel(doc);
            // The preference goes back to Ask before the assertions, so a failing assertion cannot
            // leave NeverUpgrade set for later tests.
            host.AddIn.msl_UserDataUpgradePreference = DocDataUpgradePreference.Ask;
            // Declining the upgrade hides the panel's controls and leaves the old variable in
            // place.
            Assert.False(host.Ui(() => panel.panelControls.Visible));
            Assert.True(host.Ui(() => panel.VarExists("MSLily_DocGUID")));
        }

        [Fact]
        public void StorageVersion_IsReadFromTheDocumentsVariables()
        {
            var (doc, panel) = host.NewDocument();
            // A new document has neither variable, giving version 0. The old GUID name alone gives
            // 1, and "MsLily_DataStorageVersion" gives its stored number, here 3.
            Assert.Equal(0, host.Ui(() => panel.GetDocStorageVersion()));
            host.Ui(() => doc.Variables.Add("MSLily_DocGUID", "_x"));
            Assert.Equal(1, host.Ui(() => panel.GetDocStorageVersion()));
            host.Ui(() => { doc.Variables.Add("MsLily_DataStorageVersion", "3"); panel.DocDataStorageVersion = -1; });
            Assert.Equal(3, host.Ui(() => panel.GetDocStorageVersion()));
        }

        [Fact]
        public void ClosingHidesThePanel_AndThePanelGoesWithTheDocument()
        {
            var (doc, panel) = host.NewDocument();
            host.Ui(() => doc.Close());
            // Closing hides the pane at once. CheckPanelCount is polled until the add-in has
            // dropped the panel, after which no panel is found for the closed document.
            Assert.False(host.Ui(() => panel.pane.Visible));
            Assert.True(host.WaitFor(() => host.AddIn.CheckPanelCount()));
            Assert.Null(host.Panel(doc));
        }

        [Fact]
        public void SettingsDialog_ShowsValues_ApplyCopiesThem_CancelDiscards()
        {
            var (doc, panel) = host.NewDocument();
            host.Ui(() => host.AddIn.ShowSettingsDialog());
            Form dialog = host.AddIn.winsettings;
            // The path box opens showing the stored msl_LyExe.
            Assert.Equal(host.AddIn.msl_LyExe, host.Ui(() => HostFixture.Find(dialog, "textboxLyExe").Text));
            host.Ui(() => ((NumericUpDown)HostFixture.Find(dialog, "numericDefaultStaffSize")).Value = 30);
            // Cancel discards the 30 typed into the staff-size box, so the default stays 22.
            host.Click(dialog, "buttonSettingsCancel");
            Assert.Equal(22, host.AddIn.msl_LyDefaultStaffSize);

            // Browse opens its file dialog even with no LilyPond path stored.
            string exe = host.AddIn.msl_LyExe;
            // The blank path is restored in finally, so a failure here cannot leave msl_LyExe
            // empty for later tests.
            host.AddIn.msl_LyExe = "";
            host.Ui(() => host.AddIn.ShowSettingsDialog());
            dialog = host.AddIn.winsettings;
            System.Collections.Generic.List<string> browsed;
            // Browse's file dialog is modal; Answering cancels it and records its title.
            try { browsed = host.Answering(() => HostFixture.Click(HostFixture.Find(dialog, "buttonSettingsFileBrowse")), DialogResult.Cancel); }
            finally { host.AddIn.msl_LyExe = exe; }
            Assert.Contains(browsed, b => b.StartsWith("Select lilypond.exe"));
            // List index 2 in listboxUpgradeData is the entry that Apply turns into AlwaysUpgrade,
            // as asserted below.
            host.Ui(() => { HostFixture.Find(dialog, "textboxLyExe").Text = exe; ((NumericUpDown)HostFixture.Find(dialog, "numericDefaultStaffSize")).Value = 16; ((ListBox)HostFixture.Find(dialog, "listboxUpgradeData")).SelectedIndex = 2; });
            // Apply shows a box mentioning that settings are lost; Click answers it with OK.
            var boxes = host.Click(dialog, "buttonSettingsApply");
            Assert.Contains(boxes, b => b.Contains("settings are lost"));
            Assert.Equal(DocDataUpgradePreference.AlwaysUpgrade, host.AddIn.msl_UserDataUpgradePreference);
            // Reset makes the panel take the new default staff size, so the combo reads "16".
            host.Ui(() => panel.panelControls.OnButtonReset(null, null));
            Assert.Equal("16", host.Ui(() => panel.comboboxStaffSize.Text));
            // Puts back the defaults that other tests expect: staff size 22 and the Ask
            // preference.
            host.AddIn.msl_LyDefaultStaffSize = 22;
            host.AddIn.msl_UserDataUpgradePreference = DocDataUpgradePreference.Ask;
        }

        [Fact]
        public void CleanUpDoc_FromTheLogTab_RemovesTheCodeOfADeletedPicture_AndRetagsOldTags()
        {
            var (doc, panel) = host.NewDocument();
            host.Ui(() => panel.textboxCode.Text = "c2");
            host.Click(panel.panelControls, "buttonInsert");
            host.Click(panel.panelControls, "buttonInsert");
            // A picture's alternative text is the name of the variable holding its code, so the
            // tag is read before the picture is deleted.
            string gone = host.Ui(() => doc.InlineShapes[1].AlternativeText);
            host.Ui(() => doc.InlineShapes[1].Delete());
            // Word collections are 1-based; after the deletion, index 1 is the second picture.
            string kept = host.Ui(() => doc.InlineShapes[1].AlternativeText);

            host.Ui(() => host.AddIn.ShowSettingsDialog());
            host.Click(host.AddIn.winsettings, "buttonCleanUpDoc");
            host.Ui(() => host.AddIn.HideSettingsDialog());
            // The clean-up removes the deleted picture's variable and retags the remaining
            // picture. The new tag's variable still holds "c2".
            Assert.False(host.Ui(() => panel.VarExists(gone)));
            string now = host.Ui(() => doc.InlineShapes[1].AlternativeText);
            Assert.NotEqual(kept, now);
            Assert.Contains("c2", host.Ui(() => panel.GetVarValue(now)));
        }

        [Fact]
        public void LogTab_ShowVarsAndClearLog_WorkOnTheActiveDocument()
        {
            // The document is made with App.NewDocument, without inserting text, so the probe is
            // its only variable; this is what gives "MsLily/total variables: 1/1".
            Word.Document doc = host.Ui(() => host.Session.App.NewDocument());
            host.Ui(() => doc.Variables.Add("MsLily_Probe", "probe value"));
            host.Ui(() => host.AddIn.ShowSettingsDialog());
            Form dialog = host.AddIn.winsettings;
            host.Click(dialog, "buttonShowVars");
            Assert.Contains("probe value", host.Ui(() => HostFixture.Find(dialog, "textboxLog").Text));
            // The Testing flag is OR-ed into LogLevel only while the three diagnostic buttons run,
            // then LogLevel is set back to Default.
            host.AddIn.LogLevel |= LogLevels.Testing;
            host.Click(dialog, "buttonAnalyzePanels");
            host.Click(dialog, "buttonShowTags");
            host.Click(dialog, "buttonSelWatchLog");
            host.AddIn.LogLevel = LogLevels.Default;
            string log = host.Ui(() => HostFixture.Find(dialog, "textboxLog").Text);
            Assert.Contains("Panel attached to: " + doc.Name, log);
            Assert.Contains("MsLily/total variables: 1/1", log);
            Assert.Contains("Reporting Selection Change.", log);
            host.Click(dialog, "buttonClearLog");
            // Clear Log leaves the log textbox empty.
            Assert.Equal("", host.Ui(() => HostFixture.Find(dialog, "textboxLog").Text));
            // Hiding the dialog leaves it closed for the next test.
            host.Ui(() => host.AddIn.HideSettingsDialog());
        }
    }
}
