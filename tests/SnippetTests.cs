/*
 * Exercises the snippet library through MsLilySnippetManager instances created and driven on the
 * host's UI thread via host.Ui. The first test walks one library through adding, copying, lookup,
 * updating, type changes and removal, with each step relying on the snippets left by the steps
 * before it. The second test exports a library to a temporary file and imports it into a fresh
 * manager.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace MsLily.Tests
{
    /// <summary>
    /// Being in the "host" collection means this class shares one HostFixture with the other test
    /// classes, and xUnit does not run it in parallel with them.
    /// </summary>
    [Collection("host")]
    public class SnippetTests
    {
        private readonly HostFixture host;
        public SnippetTests(HostFixture host) { this.host = host; }

        [Fact]
        public void Library_AddsCopiesFindsUpdatesTypesAndRemoves()
        {
            MsLilySnippetManager m = host.Ui(() => new MsLilySnippetManager());
            host.Ui(() =>
            {
                // Add returns the full snippet text: a "% Name:" header line, a blank line, and
                // then the code.
                Assert.Equal("% Name: Clef" + System.Environment.NewLine + System.Environment.NewLine + "\\clef bass c8[ d]", m.Add("Clef", SnippetType.Simple, false, "\\clef bass c8[ d]"));
                // An empty name gets a generated one, NewSnippet1 here.
                Assert.StartsWith("% Name: NewSnippet1", m.Add("", SnippetType.Simple, false));
                Assert.Equal("ClefCOPY", m.Copy("Clef", false));
                // Copying a name that already ends in COPY gives COPY2 rather than COPYCOPY.
                Assert.Equal("ClefCOPY2", m.Copy("ClefCOPY", false));
                // Index 2 follows insertion order: Clef, then NewSnippet1, then ClefCOPY.
                Assert.Equal(2, m.FindIndex("ClefCOPY"));
                Assert.Equal(-1, m.FindIndex("Nothing"));

                m.Update("Clef", "% Name: Clef" + System.Environment.NewLine + "\\clef alto", false);
                Assert.Contains("alto", m.Find("Clef"));

                // SetType returns the rewritten text, and its type shows as a bracketed tag in the
                // header.
                string wrapper = m.SetType(m.Find("ClefCOPY"), SnippetType.Wrapper, false);
                Assert.Contains("% Name: ClefCOPY [wrapper]", wrapper);
                Assert.Equal(SnippetType.Wrapper, m.Type(m.Find("ClefCOPY")));
                Assert.Equal(new[] { "ClefCOPY" }, m.GetWrapperNames());
                Assert.Equal(SnippetType.Advanced, m.Type(m.SetType(m.Find("ClefCOPY"), SnippetType.Advanced, false)));
                // The code body survives the change to wrapper and back to advanced.
                Assert.Contains("c8[ d]", m.Find("ClefCOPY"));
                Assert.Equal(SnippetType.Simple, m.Type(m.SetType(m.Find("ClefCOPY"), SnippetType.Simple, false)));
                // A header with no tag reads as simple.
                Assert.Equal("simple", m.TypeString("% Name: Plain"));

                m.Remove("ClefCOPY2", false);
                // A missing name yields an empty string rather than null.
                Assert.Equal("", m.Find("ClefCOPY2"));
            });
        }

        [Fact]
        public void Library_ExportsToItsFile_AndImportsBack()
        {
            string file = Path.GetTempFileName();
            MsLilySnippetManager m = host.Ui(() => new MsLilySnippetManager());
            // ExportCollection writes to whatever filename holds.
            host.Ui(() => { m.filename = file; m.Add("Rest", SnippetType.Template, false, "r4"); m.ExportCollection(); });
            MsLilySnippetManager other = host.Ui(() => new MsLilySnippetManager());
            // The import runs under Answering, which returns the texts of any message boxes shown,
            // as the other tests read them.
            host.Answering(() => { other.filename = file; other.ImportCollection(false); });
            Assert.Contains("r4", host.Ui(() => other.Find("Rest")));
            Assert.Equal(SnippetType.Template, host.Ui(() => other.Type(other.Find("Rest"))));
        }
    }
}
