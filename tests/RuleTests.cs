/*
 * Checks the text rules the panel applies to LilyPond code. These include wrapping simple code,
 * following font size and page width, and rewriting and reading back staff size and ragged-right.
 * They also cover parsing and recognising image tags and toggling the pane on double-click. Tests
 * that need no fresh document use the active document's panel, which the constructor looks up;
 * xUnit builds a new instance for each test.
 */
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    [Collection("host")]
    public class RuleTests
    {
        private readonly HostFixture host;
        private readonly MsLilyDoc panel;
        public RuleTests(HostFixture host)
        {
            this.host = host;
            panel = host.Panel(host.Session.App.ActiveDocument);
        }

        [Fact]
        public void Insert_WrapsSimpleCode_AndFollowsThePageAndFontSize()
        {
            var (doc, p) = host.NewDocument();
            // With followfontsize on, the document's 10-point font becomes staff size 10 in the
            // generated code, which also carries a line-width of 160 mm tagged with a
            // MsLilyDynamicLineWidth comment.
            host.Ui(() => { doc.FontSize = 10f; p.textboxCode.Text = "c d e f"; p.followfontsize = true; });
            host.Click(p.panelControls, "buttonInsert");
            string code = host.Ui(() => p.GetVarValue(doc.InlineShapes[1].AlternativeText));
            string wrapper = host.AddIn.msl_LyTag_SimpleCodeWrapper;
            // The wrapper tag stands on both sides of the simple code in the stored source.
            Assert.Contains(wrapper + "c d e f" + wrapper, code);
            Assert.Contains("line-width = 160\\mm % MsLilyDynamicLineWidth", code);
            Assert.Contains("#(set-global-staff-size 10)", code);
        }

        [Fact]
        public void StaffSizeAndRagged_AreRewrittenInTheCode_AndReadBack()
        {
            host.Ui(() =>
            {
                // Reset first, so the rewrite starts from the default code. Then staff size 16 and
                // ragged-right off are written into textboxAdvCode.
                panel.panelControls.OnButtonReset(null, null);
                panel.comboboxStaffSize.Text = "16";
                panel.SetStaffSizeFromWidget();
                panel.OnPanelRaggedChange(false);
            });
            Assert.Contains("set-global-staff-size 16", host.Ui(() => panel.textboxAdvCode.Text));
            Assert.Contains("ragged-right = ##f", host.Ui(() => panel.textboxAdvCode.Text));

            // Editing the number in the code and calling GetStaffSizeFromCode carries 26 back into
            // the combo.
            host.Ui(() => { panel.textboxAdvCode.Text = panel.textboxAdvCode.Text.Replace("staff-size 16", "staff-size 26"); panel.GetStaffSizeFromCode(); });
            Assert.Equal("26", host.Ui(() => panel.comboboxStaffSize.Text));
            // For code with no staff-size line, both SetStaffSizeFromWidget and SetStaffSize(10,
            // ...) give code containing "#(set-global-staff-size 22)".
            host.Ui(() => panel.textboxAdvCode.Text = "\\score { c }");
            host.Ui(() => panel.SetStaffSizeFromWidget());
            Assert.Contains("#(set-global-staff-size 22)", host.Ui(() => panel.textboxAdvCode.Text));
            Assert.Contains("#(set-global-staff-size 22)", host.Ui(() => panel.SetStaffSize(10, "\\score { c }")));
        }

        [Fact]
        public void TagHelpers_ReadIndexAndGuid_AndKnowMsLilyImages()
        {
            // GetIndexFromString reads 12 from "MSLily_12_abc" and gives -1 for text that is not a
            // tag. GetDocGUID returns the part from the second underscore, "_abc".
            Assert.Equal(12, host.Ui(() => panel.GetIndexFromString("MSLily_12_abc")));
            Assert.Equal(-1, host.Ui(() => panel.GetIndexFromString("Picture 1")));
            Assert.Equal("_abc", host.Ui(() => panel.GetDocGUID("MSLily_12_abc")));
            Assert.True(host.Ui(() => panel.IsMsLilyImage(panel.GetNewImageTag())));
            // A new tag is 43 characters long and is recognised as an MsLily image. "MSLily_1",
            // which has no GUID part, is not recognised.
            Assert.Equal(43, host.Ui(() => panel.GetNewImageTag()).Length);
            Assert.False(host.Ui(() => panel.IsMsLilyImage("MSLily_1")));
        }

        [Fact]
        public void DoubleClickOnAPicture_TogglesThePanel()
        {
            var (doc, p) = host.NewDocument();
            host.Ui(() => p.textboxCode.Text = "c1");
            host.Click(p.panelControls, "buttonInsert");
            host.Ui(() => doc.InlineShapes[1].Select());
            // With the picture selected, the first double-click hides the pane and the second
            // shows it again.
            host.Ui(() => host.Session.App.RaiseDoubleClick());
            Assert.False(host.Ui(() => p.pane.Visible));
            host.Ui(() => host.Session.App.RaiseDoubleClick());
            Assert.True(host.Ui(() => p.pane.Visible));
        }
    }
}
