/*
 * Checks the ribbon side of the add-in. Named callbacks are driven through Session.Callback, and
 * the host's Copy, Cut and Paste commands and MovePicture are used to check that templates,
 * send-to and picture transfers keep each picture's code variable. Every callback runs inside
 * Answering, so boxes it raises are dismissed with OK. The first test also checks that each
 * callback named in the ribbon XML exists on MsLilyRibbon with the parameter list its attribute
 * requires.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Office.Core;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    [Collection("host")]
    public class RibbonTests
    {
        private readonly HostFixture host;
        public RibbonTests(HostFixture host) { this.host = host; }

        private void Callback(string method, string id) => host.Answering(() => host.Session.Callback(method, id));

        /// <summary>
        /// A picture's alternative text names the variable holding its code; the picture index is
        /// 1-based.
        /// </summary>
        private string CodeOf(MsLilyDoc panel, Word.Document doc, int picture = 1)
            => host.Ui(() => panel.GetVarValue(doc.InlineShapes[picture].AlternativeText));

        /// <summary>A new document holding the template's picture, copied; returns the document and the picture's tag.</summary>
        private (Word.Document doc, string tag) CopiedTemplate(string menuItem)
        {
            // The template picture is copied and stays in the first document. The tag returned is
            // the variable name the receiving document must gain.
            Word.Document doc = host.NewDocument().doc;
            Callback("OnMenuItem", menuItem);
            host.Ui(() => doc.InlineShapes[1].Select());
            host.Answering(() => host.Session.RunCommand("Copy"));
            return (doc, host.Ui(() => doc.InlineShapes[1].AlternativeText));
        }

        [Fact]
        public void EveryCallbackInTheRibbonXml_IsOnMsLilyRibbonWithOfficesSignature()
        {
            // Gathers every onLoad, onAction, getImage and getContent attribute anywhere in the
            // XML; nine are expected.
            var callbacks = host.Session.RibbonXml.Descendants().SelectMany(e => e.Attributes())
                .Where(a => new[] { "onLoad", "onAction", "getImage", "getContent" }.Contains(a.Name.LocalName)).ToList();
            Assert.Equal(9, callbacks.Count);
            foreach (var a in callbacks)
            {
                MethodInfo m = typeof(MsLilyRibbon).GetMethod(a.Value);
                Assert.NotNull(m);
                var types = m.GetParameters().Select(p => p.ParameterType).ToArray();
                // onLoad takes IRibbonUI. Attributes on a "command" element take an IRibbonControl
                // and a bool by reference, and all others take only IRibbonControl.
                if (a.Name.LocalName == "onLoad") Assert.Equal(new[] { typeof(IRibbonUI) }, types);
                else if (a.Parent.Name.LocalName == "command") Assert.Equal(new[] { typeof(IRibbonControl), typeof(bool).MakeByRefType() }, types);
                else Assert.Equal(new[] { typeof(IRibbonControl) }, types);
            }
        }

        [Fact]
        public void EditorButtonTogglesThePanel_SettingsButtonOpensTheDialog()
        {
            var (doc, panel) = host.NewDocument();
            // NewDocument leaves the pane shown, so the first press hides it and the second shows
            // it again.
            Callback("OnRibbonButton_Editor", "buttonEditor");
            Assert.False(host.Ui(() => panel.pane.Visible));
            Callback("OnRibbonButton_Editor", "buttonEditor");
            Assert.True(host.Ui(() => panel.pane.Visible));
            Callback("OnButtonSettings", "buttonSettings");
            Assert.True(host.Ui(() => host.AddIn.winsettings.Visible));
            host.Ui(() => host.AddIn.HideSettingsDialog());
        }

        [Fact]
        public void TemplatesMenu_InsertsTheChosenTemplate_AndRefreshKeepsTheList()
        {
            var (doc, panel) = host.NewDocument();
            // menubutton1 inserts a template whose code contains "\clef treble". menurefresh
            // rebuilds the list, which GetDynamicMenuContent returns as XML.
            Callback("OnMenuItem", "menubutton1");
            Assert.Contains("\\clef treble", CodeOf(panel, doc));
            Callback("OnMenuItem", "menurefresh");
            string menu = (string)host.Ui(() => host.Session.Callback("GetDynamicMenuContent", "menuTemplates"));
            Assert.Contains("id=\"menubutton7\" label=\"Melody Line with Changes\"", menu);
        }

        [Fact]
        public void SendToMsLily_ReplacesSelectedTextByItsPicture_OrInsertsANamedTemplate()
        {
            var (doc, panel) = host.NewDocument("Tune: c d e f");
            // Offsets 6 to 13 select "c d e f"; sending it replaces the text with a picture whose
            // code contains those notes.
            host.Ui(() => doc.Range(6, 13).Select());
            Callback("OnContextMenuSelectText", "buttonSendToMsLily");
            Assert.Equal("Tune: /", host.Ui(() => doc.Text));
            Assert.Contains("c d e f", CodeOf(panel, doc));

            // Inserting " Rest" at offset 7, just after the picture at offset 6, gives "Tune: /
            // Rest"; Range(8, 12) then selects "Rest". Sending that word adds a second picture
            // whose code has "r4".
            host.Ui(() => { doc.Range(7, 7).InsertAfter(" Rest"); doc.Range(8, 12).Select(); });
            Callback("OnContextMenuSelectText", "buttonSendToMsLily");
            Assert.Equal(2, host.Ui(() => doc.InlineShapes.Count));
            Assert.Contains("r4", CodeOf(panel, doc, 2));
        }

        [Fact]
        public void CopyPasteIntoAnotherDocument_KeepsTheCode_AndCutPasteWithinOne()
        {
            var (a, tag) = CopiedTemplate("menubutton3");
            var (b, pb) = host.NewDocument();
            host.Answering(() => host.Session.RunCommand("Paste"));
            // Pasting into the other document brings the variable under the same tag, polled until
            // it appears.
            Assert.True(host.WaitFor(() => pb.VarExists(tag)));
            host.Ui(() => b.InlineShapes[1].Select());
            Assert.True(host.WaitFor(() => pb.buttonReplace.Enabled && pb.textboxCode.Text.Contains("r4")));

            host.Ui(() => b.InlineShapes[1].Select());
            // Cutting and pasting within one document removes the picture, then puts it back with
            // its code still readable.
            host.Answering(() => host.Session.RunCommand("Cut"));
            Assert.Equal(0, host.Ui(() => b.InlineShapes.Count));
            host.Answering(() => host.Session.RunCommand("Paste"));
            Assert.Contains("r4", CodeOf(pb, b));
        }

        [Fact]
        public void CopiedPictureDraggedToAnotherDocument_KeepsItsCode()
        {
            var (a, tag) = CopiedTemplate("menubutton0");
            var (b, pb) = host.NewDocument();
            // MovePicture takes the picture out of a and puts it in b, and b must gain the tag's
            // variable.
            host.Ui(() => host.Session.MovePicture(a.InlineShapes[1], b));
            Assert.True(host.WaitFor(() => pb.VarExists(tag)));
            Assert.Equal(0, host.Ui(() => a.InlineShapes.Count));

            // The selection watcher's drop check: the switch to b came while a held the picture,
            // and now b's selection holds it.
            var switched = new DocStateRecord { eventtype = 2, fullname = b.FullName, count = 0, prevfullname = a.FullName, prevcount = 1 };
            var dropped = new DocStateRecord { eventtype = 1, fullname = b.FullName, count = 1 };
            object[] records = { switched, dropped };
            MethodInfo check = typeof(MsLilySelectionWatcher).GetMethod("DoWork_IsDND", BindingFlags.Instance | BindingFlags.NonPublic);
            // DoWork_IsDND is non-public, so it is invoked by reflection on a new watcher with the
            // two records as its arguments; it must return true for this pair.
            Assert.True((bool)host.Ui(() => check.Invoke(new MsLilySelectionWatcher(host.Session.App), records)));
        }
    }
}
