/*
 * Checks three panel features: the reference link starts the configured command, tooltip text
 * comes from the English resource, and an empty simple editor warns before compiling.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace MsLily.Tests
{
    [Collection("host")]
    public class PanelTests
    {
        private readonly HostFixture host;
        public PanelTests(HostFixture host) { this.host = host; }

        [Fact]
        public void Links_AreHandedToTheSystemToOpen()
        {
            // The temp file is deleted at once, so its later existence proves that the opener ran.
            string marker = Path.GetTempFileName();
            File.Delete(marker);
            // The opener is a shell script that touches the marker; chmod makes it executable.
            string opener = Path.GetTempFileName() + ".sh";
            File.WriteAllText(opener, "#!/bin/sh\ntouch " + marker + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + opener).WaitForExit();
            string old = host.AddIn.msl_LyLinkReference;
            host.AddIn.msl_LyLinkReference = opener;
            MsLilyDoc panel = host.Panel(host.Session.App.ActiveDocument);
            host.Ui(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(panel.linkLyReference, new object[] { new LinkLabelLinkClickedEventArgs(null) }));
            // The link reference is restored before waiting, so a timeout cannot leave the script
            // configured.
            host.AddIn.msl_LyLinkReference = old;
            // The opened command runs as a separate process, so the marker is polled.
            Assert.True(host.WaitFor(() => File.Exists(marker)));
        }

        [Fact]
        public void TooltipTexts_ComeFromTheMsLilyEnResource()
        {
            // The generated ResourceManager property is static and non-public, so it is read by
            // reflection.
            var rm = (System.Resources.ResourceManager)typeof(MsLilyAddIn).Assembly.GetType("MsLily.Resources.MsLily_EN")
                .GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Contains("insert the music", rm.GetString("ToolTipText_buttonInsert"));
            MsLilyDoc panel = host.Panel(host.Session.App.ActiveDocument);
            // The layout pass must finish without throwing; host.Ui rethrows any error raised on
            // the UI thread.
            host.Ui(() => panel.panelControls.DoDynamicLayout());
        }

        [Fact]
        public void EmptySimpleEditor_WarnsBeforeCompiling()
        {
            var (doc, panel) = host.NewDocument();
            host.Ui(() => panel.textboxCode.Text = "");
            // OnPanelButtonInsert is called directly; the warning is a modal box that Answering
            // records and dismisses.
            var boxes = host.Answering(() => panel.OnPanelButtonInsert());
            Assert.Contains(boxes, b => b.Contains("Since the Simple Editor is empty"));
        }
    }
}
