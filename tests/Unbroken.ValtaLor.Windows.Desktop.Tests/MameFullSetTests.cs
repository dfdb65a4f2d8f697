using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Search;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class MameFullSetTests
    {
        [Fact]
        public void MameListIsReadWithItsIniFilesAndFilteredAsTheWizardAsks()
        {
            var folder = Path.Combine(Path.GetTempPath(), "mame-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var catver = Path.Combine(folder, "catver.ini");
            var nplayers = Path.Combine(folder, "nplayers.ini");
            File.WriteAllText(catver, "[Category]\nsf2=Fighter / Versus\nsf2j=Fighter / Versus\nkinst=Fighter / Versus\nmjgame=Tabletop / Mahjong * Mature *\n");
            File.WriteAllText(nplayers, "[NPlayers]\nsf2=2P sim\nsf2j=2P sim\n");
            var listXml =
                "<mame build=\"0.250\">" +
                "<machine name=\"neogeo\" isbios=\"yes\"><description>Neo-Geo</description></machine>" +
                "<machine name=\"sf2\" sourcefile=\"capcom/cps1.cpp\"><description>Street Fighter II (World 910522)</description><year>1991</year><manufacturer>Capcom</manufacturer>" +
                "<display rotate=\"0\"/><input players=\"2\"><control type=\"joy\" buttons=\"6\"/></input><driver status=\"good\"/></machine>" +
                "<machine name=\"sf2j\" cloneof=\"sf2\" sourcefile=\"capcom/cps1.cpp\"><description>Street Fighter II (Japan 911210)</description><year>1991</year><manufacturer>Capcom</manufacturer>" +
                "<display rotate=\"0\"/><input players=\"2\"><control type=\"joy\" buttons=\"6\"/></input><driver status=\"good\"/></machine>" +
                "<machine name=\"kinst\"><description>Killer Instinct (v1.5d)</description><disk name=\"kinst\"/><display rotate=\"270\"/><driver status=\"good\"/></machine>" +
                "<machine name=\"mjgame\"><description>Some Mahjong (Japan)</description><driver status=\"good\"/></machine>" +
                "</mame>";
            try
            {
                using (var data = MameDataExtractor.GetMameDataSet(new StringReader(listXml), catver, nplayers, null, null))
                    data.WriteXml(Path.Combine(folder, "Mame.xml"));
                LocalDb.MetadataFolder = folder;

                var all = LocalDb.GetMameFullSet(null, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
                    null, false, false, false, false, false, false).ToList();
                var japanese = LocalDb.GetMameFullSet("Japan", false, true, false, false, false, false, false, true, false, false, false, false, false, false, false, false, true,
                    null, false, false, false, false, false, true).ToList();

                Assert.Equal(new[] { "sf2", "sf2j", "kinst", "mjgame" }, all.Select(r => r.FileNameWithoutExtension));
                Assert.True(all[2].RequiresChd && all[2].IsVertical);
                Assert.Equal("Multiplayer; Cooperative", all[0].PlayMode);
                var game = Assert.Single(japanese);
                Assert.Equal("sf2j", game.FilePath);
                Assert.Equal("Japan", game.Region);
                Assert.Equal("sf2", Assert.Single(game.Clones).FilePath);
            }
            finally
            {
                LocalDb.MetadataFolder = null;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WizardDefaultsKeepArcadeGamesWhenTheShippedListsHaveNoEntries()
        {
            var shipped = Path.Combine(Path.GetDirectoryName(typeof(MameDataExtractor).Assembly.Location), "ThirdParty", "MAME");
            var folder = Path.Combine(Path.GetTempPath(), "mame-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var listXml =
                "<mame><machine name=\"sf2\"><description>Street Fighter II (World 910522)</description><driver status=\"good\"/></machine>" +
                "<machine name=\"sf2j\" cloneof=\"sf2\"><description>Street Fighter II (Japan 911210)</description><driver status=\"good\"/></machine></mame>";
            try
            {
                using (var data = MameDataExtractor.GetMameDataSet(new StringReader(listXml), Path.Combine(shipped, "catver.ini"), Path.Combine(shipped, "nplayers.ini"),
                           Path.Combine(shipped, "languages.ini"), Path.Combine(shipped, "series.ini")))
                    data.WriteXml(Path.Combine(folder, "Mame.xml"));
                LocalDb.MetadataFolder = folder;

                // the MAME full set wizard's filter page as it opens (MameFullSetWizardFilterViewModel's defaults)
                var game = Assert.Single(LocalDb.GetMameFullSet(null, false, true, true, true, true, true, true, false, false, true, true, false, true, true, true, true, false,
                    null, false, false, false, false, false, true));
                Assert.Equal("sf2", game.FilePath);
                Assert.Equal("sf2j", Assert.Single(game.Clones).FilePath);
            }
            finally
            {
                LocalDb.MetadataFolder = null;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ShippedMameListsAreInTheProgramsFolderWithTheSectionsTheirEntriesGoUnder()
        {
            var shipped = Path.Combine(Path.GetDirectoryName(typeof(MameDataExtractor).Assembly.Location), "ThirdParty", "MAME");
            var folder = Path.Combine(Path.GetTempPath(), "mame-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var entries = new[] { "sf2=Fighter / Versus", "sf2=2P sim", "[English]\nsf2", "[Street Fighter]\nsf2" };
            var files = new[] { "catver.ini", "nplayers.ini", "languages.ini", "series.ini" }.Select(name => Path.Combine(folder, name)).ToArray();
            try
            {
                for (var i = 0; i < files.Length; i++)
                    File.WriteAllText(files[i], File.ReadAllText(Path.Combine(shipped, Path.GetFileName(files[i]))) + entries[i] + "\n");
                using (var data = MameDataExtractor.GetMameDataSet(new StringReader("<mame><machine name=\"sf2\"><description>Street Fighter II</description></machine></mame>"),
                           files[0], files[1], files[2], files[3]))
                {
                    var row = data.Tables["MameFile"].Rows[0];
                    Assert.Equal(new object[] { "Fighter / Versus", "2P sim", "English", "Street Fighter" }, new[] { row["Category"], row["Players"], row["Languages"], row["Series"] });
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
