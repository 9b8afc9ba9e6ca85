/*
 * Checks that language strings load from XML files under a throwaway folder tree, with
 * per-language item files in bin/lang and a language list in data/lang. The constructor builds the
 * tree and points the working folder at its bin folder. Dispose restores the earlier folder and
 * deletes the tree, so each test starts with empty folders. Each test writes only the files it
 * needs through WriteItems before it constructs the reader.
 */
using System;
using System.IO;
using PRIDALIN.TeleData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Disabling parallel runs matters because the current directory is shared by the whole
    /// process.
    /// </summary>
    [CollectionDefinition("working folder", DisableParallelization = true)]
    public class WorkingFolderCollection
    {
    }

    /// <summary>
    /// LangItems and Languages read from the working folder, so these tests set it to a
    /// temporary bin folder and run alone.
    /// </summary>
    [Collection("working folder")]
    public class LanguageTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own fresh tree.
        /// </summary>
        private string root = Path.Combine(Path.GetTempPath(), "lang-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the folder as it was
        /// before the switch to bin.
        /// </summary>
        private string previous = Environment.CurrentDirectory;

        public LanguageTests()
        {
            Directory.CreateDirectory(Path.Combine(this.root, "bin", "lang"));
            Directory.CreateDirectory(Path.Combine(this.root, "data", "lang"));
            // The data folder is created beside bin, not inside it, and ListsLanguagesByPosition
            // still finds languages.xml there.
            Environment.CurrentDirectory = Path.Combine(this.root, "bin");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = this.previous;
            Directory.Delete(this.root, true);
        }

        private void WriteItems(string path, string items)
        {
            // Each file gets a ConfigManager root element around the item elements.
            File.WriteAllText(Path.Combine(this.root, path), "<?xml version=\"1.0\"?><ConfigManager>" + items + "</ConfigManager>");
        }

        [Fact]
        public void OverlaysLanguageOnEnglishBaseline()
        {
            this.WriteItems("bin/lang/lang_enu.xml", "<item id=\"1\" text=\"One\"/><item id=\"2\" text=\"Two\"/>");
            this.WriteItems("bin/lang/lang_deu.xml", "<item id=\"2\" text=\"Zwei\"/>");

            // Only item 2 is overridden, so item 1 must come from the English file.
            LangItems items = new LangItems("deu");
            Assert.Equal("deu", items.langid);
            Assert.Equal("One", items[1].Value);
            Assert.Equal("Zwei", items[2].Value);
            // No lang_csy.xml exists, and the English text is still returned.
            Assert.Equal("Two", new LangItems("csy")[2].Value);
        }

        [Fact]
        public void RejectsMissingBaselineAndUnknownOverlayId()
        {
            // No baseline file exists yet, so construction must fail.
            Assert.Throws<ApplicationException>(() => new LangItems("enu"));
            this.WriteItems("bin/lang/lang_enu.xml", "<item id=\"1\" text=\"One\"/>");
            this.WriteItems("bin/lang/lang_deu.xml", "<item id=\"3\" text=\"Drei\"/>");
            // The German file names id 3, which the English file lacks, and that must also fail.
            Assert.Throws<ApplicationException>(() => new LangItems("deu"));
        }

        [Fact]
        public void ListsLanguagesByPosition()
        {
            this.WriteItems("data/lang/languages.xml", "<item id=\"enu\" text=\"English\"/><item id=\"deu\" text=\"Deutsch\"/>");

            Languages languages = new Languages();
            // Items are indexed by their order in the file: ID comes from the id attribute and
            // Value from the text attribute.
            Assert.Equal("enu", languages[0].ID);
            Assert.Equal("Deutsch", languages[1].Value);
            Assert.Equal(2, languages.Count);
        }
    }
}
