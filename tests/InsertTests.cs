/*
 * Checks compiling the panel's code into pictures: inserting inline or on the page, loading a
 * selected picture's code, and replacing, reverting and rejecting code. LilyPond runs from the
 * path the fixture writes to the registry. Each test starts from a new document holding "Music: "
 * with an empty selection just after it. It then presses panel buttons through the shared host,
 * which also answers any boxes they show.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    [Collection("host")]
    public class InsertTests
    {
        private readonly HostFixture host;
        public InsertTests(HostFixture host) { this.host = host; }

        /// <summary>
        /// "Music: " is seven characters, so Range(7, 7) puts the cursor at its end; the first test
        /// checks that the picture starts at offset 7.
        /// </summary>
        private (Word.Document doc, MsLilyDoc panel) NewDocument()
        {
            var (doc, panel) = host.NewDocument("Music: ");
            host.Ui(() => doc.Range(7, 7).Select());
            return (doc, panel);
        }

        /// <summary>
        /// Presses a button on the panel's control strip, answering the boxes it shows and
        /// discarding their texts.
        /// </summary>
        private void Click(MsLilyDoc panel, string button) => host.Click(panel.panelControls, button);

        [Fact]
        public void Insert_PutsCroppedTaggedPictureAtTheCursor_WithItsCodeInAVariable()
        {
            var (doc, panel) = NewDocument();
            host.Ui(() => panel.textboxCode.Text = "c4 e g c");
            Click(panel, "buttonInsert");
            Word.InlineShape pic = host.Ui(() => doc.InlineShapes.Cast<Word.InlineShape>().Single());
            string tag = host.Ui(() => pic.AlternativeText);
            Assert.StartsWith("MsLily_", tag);
            Assert.Equal(7, host.Ui(() => pic.Range.Start));
            // The variable holds the full LilyPond source; the simple code follows a "%%
            // MSLily_Wrapper_SimpleCode" line.
            Assert.Contains("%% MSLily_Wrapper_SimpleCode" + System.Environment.NewLine + "c4 e g c", host.Ui(() => panel.GetVarValue(tag)));
            // A height under 300 points shows that the picture was cropped rather than left at
            // full page size.
            Assert.True(host.Ui(() => pic.Height) < 300f);
            Assert.True(host.Ui(() => pic.Position) < 0);
        }

        [Fact]
        public void SelectingPictureLoadsItsCode_ReplaceSwapsIt_RevertRestores()
        {
            var (doc, panel) = NewDocument();
            host.Ui(() => panel.textboxCode.Text = "c4 e g c");
            Click(panel, "buttonInsert");
            string tag = host.Ui(() => doc.InlineShapes[1].AlternativeText);
            // Reset empties the editor, so the code seen later must have come from selecting the
            // picture.
            host.Ui(() => panel.panelControls.OnButtonReset(null, null));

            // Selecting plain text turns Replace off. Selecting the picture turns it on and loads
            // the picture's code and staff size, polled because selection is handled after Select
            // returns.
            host.Ui(() => doc.Range(0, 3).Select());
            Assert.True(host.WaitFor(() => !panel.buttonReplace.Enabled));
            host.Ui(() => doc.InlineShapes[1].Select());
            Assert.True(host.WaitFor(() => panel.buttonReplace.Enabled && panel.textboxCode.Text == "c4 e g c"));
            Assert.Equal("22", host.Ui(() => panel.comboboxStaffSize.Text));

            host.Ui(() => panel.textboxCode.Text = "c4 d e f");
            // Revert throws away the edit and brings back the code loaded from the picture.
            Click(panel, "buttonRevert");
            Assert.Equal("c4 e g c", host.Ui(() => panel.textboxCode.Text));

            host.Ui(() => panel.textboxCode.Text = "c4 d e f");
            // Replace keeps a single picture under the same tag and rewrites that tag's variable
            // with the new code.
            Click(panel, "buttonReplace");
            Assert.Equal(1, host.Ui(() => doc.InlineShapes.Count));
            Assert.Equal(tag, host.Ui(() => doc.InlineShapes[1].AlternativeText));
            string replaced = host.Ui(() => panel.GetVarValue(tag));
            Assert.Contains("c4 d e f", replaced);

            // After Reset, Replace is off, so Ctrl+R in an editor leaves the selected picture alone.
            host.Ui(() => doc.InlineShapes[1].Select());
            Assert.True(host.WaitFor(() => panel.buttonReplace.Enabled));
            host.Ui(() => panel.panelControls.OnButtonReset(null, null));
            // OnKeyDown is invoked through reflection with Ctrl+R. Because Reset turned Replace
            // off, the variable stays as it was.
            host.Ui(() => typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(panel.textboxCode, new object[] { new KeyEventArgs(Keys.Control | Keys.R) }));
            Assert.Equal(replaced, host.Ui(() => panel.GetVarValue(tag)));
        }

        [Fact]
        public void AttachToPage_InsertsAFloatingShape()
        {
            var (doc, panel) = NewDocument();
            host.Ui(() => { panel.textboxCode.Text = "c1"; panel.checkBoxPageAttach.Checked = true; });
            Click(panel, "buttonInsert");
            // With page attach checked, the picture goes into Shapes, not InlineShapes, still
            // tagged "MsLily_".
            Assert.Equal(0, host.Ui(() => doc.InlineShapes.Count));
            Assert.StartsWith("MsLily_", host.Ui(() => doc.Shapes[1].AlternativeText));
        }

        [Fact]
        public void CodeLilyPondRejects_ShowsItsError_AndInsertsNothing()
        {
            var (doc, panel) = NewDocument();
            // The unclosed "\score {" makes LilyPond fail.
            host.Ui(() => panel.textboxCode.Text = "c4 \\score {");
            var boxes = host.Click(panel.panelControls, "buttonInsert");
            Assert.Contains(boxes, b => b.Contains("LilyPond did not understand your music code"));
            // The report begins with LilyPond's own first line: the temp file's full path, then where and what.
            Assert.Contains(boxes, b => System.Text.RegularExpressions.Regex.IsMatch(b,
                "LilyPond says: \\s+" + System.Text.RegularExpressions.Regex.Escape(System.IO.Path.GetTempPath()) + "[^:\\s]+\\.tmp:\\d+:\\d+: error:"));
            // A failed compile inserts no picture.
            Assert.Equal(0, host.Ui(() => doc.InlineShapes.Count));
        }
    }
}
