/*
 * Exercises the add-in's insert detectors directly on a live Word session: menu callbacks with bad
 * ids, the paste tumbler, the drag-and-drop tumbler and the selection watcher. Each detector is
 * fed a scripted sequence of steps and selections, and the tests check on which step it reports.
 */
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    [Collection("host")]
    public class DetectorTests
    {
        private readonly HostFixture host;
        public DetectorTests(HostFixture host) { this.host = host; }

        [Fact]
        public void MenuIds_MapToTemplateIndexes_AndBadIdsInsertNothing()
        {
            Word.Document doc = host.Ui(() => host.Session.App.NewDocument());
            // One id names an index past the templates and the other has no number, so neither may
            // insert a shape, and the second must log the conversion failure.
            host.Answering(() => host.Session.Callback("OnMenuItem", "menubutton99"));
            host.Answering(() => host.Session.Callback("OnMenuItem", "menubuttonX"));
            Assert.Equal(0, host.Ui(() => doc.InlineShapes.Count));
            Assert.Contains("Convert.ToInt32() threw", host.AddIn.GetLog());
        }

        [Fact]
        public void PasteDetector_FiresWhenTheCursorMovesByTheCopiedLengthAfterARightClick()
        {
            host.Ui(() =>
            {
                Word.Application app = host.Session.App;
                Word.Document doc = app.NewDocument();
                doc.Range(0, 0).InsertAfter("abcdefgh");
                PasteTumbler paste = new PasteTumbler(app);
                InsertDetails fired = null;
                string dest = null;
                paste.PasteEvent += (s, d) => { fired = d; dest = d.dest; };

                doc.Range(0, 2).Select();
                paste.Tumble(InsertStepType.RibbonCopyCut);
                doc.Range(4, 4).Select();
                paste.Tumble(InsertStepType.RightClick);
                // The copy covered two characters (0 to 2), but the cursor moves only from 4 to 5,
                // so no paste is reported.
                doc.Range(5, 5).Select();
                Assert.False(paste.Tumble(InsertStepType.SelectionChange));

                paste.Tumble(InsertStepType.RightClick);
                // After a fresh right-click the cursor moves from 5 to 7, matching the copied
                // length of two, so the event fires carrying the text in between, "fg".
                doc.Range(7, 7).Select();
                Assert.True(paste.Tumble(InsertStepType.SelectionChange));
                Assert.Contains("fg", fired.XML);
                Assert.Equal(doc.Name, dest);
            });
        }

        [Fact]
        public void DragDetector_FiresOnASelectionThenThreeSteadyDocumentChanges()
        {
            host.Ui(() =>
            {
                Word.Application app = host.Session.App;
                Word.Document a = app.NewDocument();
                Word.Document b = app.NewDocument();
                b.Range(0, 0).InsertAfter("xy");
                DNDTumbler drag = new DNDTumbler(app);
                InsertDetails fired = null;
                drag.DNDEvent += (s, d) => fired = d;

                // The selection change in document a marks the source; the third document change
                // in b with an unchanged selection reports a drag from a to b.
                Assert.False(drag.Tumble(InsertStepType.SelectionChange, a.ActiveWindow.Selection));
                b.Range(0, 1).Select();
                Assert.False(drag.Tumble(InsertStepType.DocumentChange, b.ActiveWindow.Selection));
                Assert.False(drag.Tumble(InsertStepType.DocumentChange, b.ActiveWindow.Selection));
                Assert.True(drag.Tumble(InsertStepType.DocumentChange, b.ActiveWindow.Selection));
                Assert.Equal(a.Name, fired.src);
                Assert.Equal(b.Name, fired.dest);

                drag.Tumble(InsertStepType.SelectionChange, a.ActiveWindow.Selection);
                drag.Tumble(InsertStepType.DocumentChange, b.ActiveWindow.Selection);
                // Widening the selection between document changes keeps the next two changes from
                // completing the sequence.
                b.Range(0, 2).Select();
                Assert.False(drag.Tumble(InsertStepType.DocumentChange, b.ActiveWindow.Selection));
                Assert.False(drag.Tumble(InsertStepType.DocumentChange, b.ActiveWindow.Selection));
            });
        }

        [Fact]
        public void SelectionWatcher_RestartedWhileRunning_GoesOnReporting()
        {
            Word.Document doc = host.NewDocument("abc").doc;
            MsLilySelectionWatcher watcher = host.Ui(() => new MsLilySelectionWatcher(host.Session.App));
            int reports = 0;
            watcher.ProgressChanged += (s, e) => reports++;
            // Restart is called straight after Start, and the test passes only if a selection made
            // afterwards is still reported.
            host.Ui(() => { watcher.Start(); watcher.Restart(); doc.Range(1, 2).Select(); });
            Assert.True(host.WaitFor(() => reports > 0));
            host.Ui(() => watcher.Dispose());
        }
    }
}
