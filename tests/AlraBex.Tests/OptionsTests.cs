/*
 * Tests the static Options store's round trip through options.xml. Each test gets its own temp
 * folder, which the constructor passes to InitOptions; Dispose removes the file and folder. The
 * cases cover a missing file, written values read back, a corrupt file and a folder that does not
 * exist.
 */
using System;
using System.IO;
using System.Xml.Linq;
using VALVABEX.AlraBex;
using Xunit;

namespace AlraBex.Tests
{
    public class OptionsTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps tests from reading each other's options file.
        /// </summary>
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "AlraBexTests" + Guid.NewGuid().ToString("N"));

        // Options builds its path with a backslash, as on Windows; this is where the file lands.
        private string ConfigFile => Dir + @"\" + "options.xml";

        public OptionsTests()
        {
            Directory.CreateDirectory(Dir);
            Options.InitOptions(Dir);
        }

        public void Dispose()
        {
            // Deleted on its own because, where a backslash is not a path separator, the file sits
            // beside Dir rather than inside it, so the folder delete would miss it.
            File.Delete(ConfigFile);
            Directory.Delete(Dir, true);
        }

        [Fact]
        public void MissingFileIsWrittenWithDefaultsAndReadBack()
        {
            Assert.True(Options.ReadOptionsFile());

            Assert.True(File.Exists(ConfigFile));
            Assert.Equal("en-us", (string)XDocument.Load(ConfigFile).Root.Element("Language"));
            Assert.Equal("127.0.0.1", Options.sInterface);
            Assert.Equal(-1, Options.WTop);
            Assert.Equal(0, Options.WWidth);
        }

        [Fact]
        public void WrittenValuesAreReadBackAfterAFreshInit()
        {
            Options.Language = "it-it";
            Options.WTop = 12.5;
            Options.WLeft = 40;
            Options.WHeight = 480;
            Options.WWidth = 640.25;
            Options.Maximized = true;
            Options.sInterface = "127.0.0.2";
            Options.BroadcastGlobal = true;
            Assert.True(Options.WriteOptionsFile());

            // Reading after a fresh InitOptions on the same folder must return every written
            // value, fractional sizes such as 12.5 and 640.25 included.
            Options.InitOptions(Dir);
            Assert.True(Options.ReadOptionsFile());

            Assert.Equal("it-it", Options.Language);
            Assert.Equal(12.5, Options.WTop);
            Assert.Equal(40, Options.WLeft);
            Assert.Equal(480, Options.WHeight);
            Assert.Equal(640.25, Options.WWidth);
            Assert.True(Options.Maximized);
            Assert.Equal("127.0.0.2", Options.sInterface);
            Assert.True(Options.BroadcastGlobal);
        }

        [Fact]
        public void BadFileIsReplacedByAReadableOne()
        {
            // Truncated XML: reading is still expected to succeed and leave a loadable file
            // holding the default interface.
            File.WriteAllText(ConfigFile, "<Root><Language>");

            Assert.True(Options.ReadOptionsFile());

            Assert.Equal("127.0.0.1", (string)XDocument.Load(ConfigFile).Root.Element("Interface"));
        }

        [Fact]
        public void MissingFolderGivesFalse()
        {
            // The folder is never created, so both calls are expected to report false rather than
            // throw.
            Options.InitOptions(Path.Combine(Dir, "missing"));

            Assert.False(Options.WriteOptionsFile());
            Assert.False(Options.ReadOptionsFile());
        }
    }
}
