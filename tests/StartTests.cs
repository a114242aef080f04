using System.Linq;
using Xunit;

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
    }
}
