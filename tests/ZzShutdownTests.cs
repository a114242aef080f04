/*
 * Stops the shared host session and checks the work done at shutdown: a leftover MsLily image in
 * the temp folder is deleted, and the settings are written under the current user's registry key.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace MsLily.Tests
{
    // Shuts the host down, so its file must stay last in name order.
    [Collection("host")]
    public class ZzShutdownTests
    {
        private readonly HostFixture host;
        public ZzShutdownTests(HostFixture host) { this.host = host; }

        [Fact]
        public void Zz_Shutdown_SavesSettingsAndRemovesTempFiles()
        {
            // The .MsLily.png suffix puts this file within reach of the shutdown cleanup.
            string leftover = Path.GetTempFileName() + ".MsLily.png";
            File.WriteAllText(leftover, "");
            host.Ui(() => host.Session.Stop());
            Assert.False(File.Exists(leftover));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\MsLily\Free"))
            {
                // After a run, First Run is stored as False and the path is the fixture's LilyPond
                // path.
                Assert.Equal("False", key.GetValue("First Run"));
                Assert.Equal(HostFixture.LilyPond, key.GetValue("Lilypond - Path"));
            }
        }
    }
}
