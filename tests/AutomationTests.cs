/*
 * Drives the add-in through its automation object on the Word UI thread. It checks that each
 * helper call succeeds for a real document and returns false or an empty string for an unknown
 * name, and that compiling and inserting produce output.
 */
using System.IO;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    [Collection("host")]
    public class AutomationTests
    {
        private readonly HostFixture host;
        public AutomationTests(HostFixture host) { this.host = host; }

        [Fact]
        public void AutomationObject_WorksOnTheAddInsDocuments_AndAnswersNotFound()
        {
            // Fails the test unless the session's automation object implements IAddInHelper, and
            // returns the typed reference.
            IAddInHelper helper = Assert.IsAssignableFrom<IAddInHelper>(host.Session.Automation);
            Word.Document doc = host.Ui(() => host.Session.App.NewDocument());
            string name = doc.Name;
            Assert.True(host.Ui(() => helper.MsLilyAddIn_14_PanelCount()));
            Assert.True(host.Ui(() => helper.MsLilyAddIn_15_FindMsLilyDoc(doc)));
            Assert.True(host.Ui(() => helper.MsLilyAddIn_20_FindMsLilyDoc(name)));
            Assert.False(host.Ui(() => helper.MsLilyAddIn_20_FindMsLilyDoc("no such document")));
            Assert.True(host.Ui(() => helper.MsLilyAddIn_10_CheckLilyPondPath(HostFixture.LilyPond)));

            string output = host.Ui(() => helper.MsLilyAddIn_25_CompileLyCode(name));
            Assert.True(File.Exists(output + ".png"));
            Assert.Equal("", host.Ui(() => helper.MsLilyAddIn_25_CompileLyCode("no such document")));
            Assert.True(host.Ui(() => helper.MsLilyDoc_1000_OnPanelButtonInsert(name)));
            Assert.Equal(1, host.Ui(() => doc.InlineShapes.Count));
            Assert.False(host.Ui(() => helper.MsLilyDoc_1000_OnPanelButtonInsert("no such document")));

            Assert.Equal(0, host.Ui(() => helper.MsLilyAddIn_5_LoadTemplates()));
            Assert.Equal(16, host.AddIn.templates.Count);
            // The fixture is shared by the whole host collection, so the list is cut back to its
            // first eight entries after loading brings it to sixteen.
            host.AddIn.templates.RemoveRange(8, 8);
        }
    }
}
