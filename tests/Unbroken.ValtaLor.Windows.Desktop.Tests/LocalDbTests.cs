using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Search;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class LocalDbTests
    {
        [Fact]
        public void SearchFindsGamesOfThePlatformByTitleAlternateTitleAndFileName()
        {
            var folder = Path.Combine(Path.GetTempPath(), "localdb-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Metadata.xml"),
                "<ValtaLor>" +
                "<Platform><Name>Nintendo Entertainment System</Name><Emulated>true</Emulated></Platform>" +
                "<Platform><Name>Sega Genesis</Name><Emulated>true</Emulated></Platform>" +
                "<Game><DatabaseID>1</DatabaseID><Name>The Legend of Zelda</Name><Platform>Nintendo Entertainment System</Platform><MaxPlayers>1</MaxPlayers></Game>" +
                "<Game><DatabaseID>2</DatabaseID><Name>Sonic the Hedgehog</Name><Platform>Sega Genesis</Platform></Game>" +
                "<Game><DatabaseID>3</DatabaseID><Name>Super Mario Bros.</Name><Platform>Nintendo Entertainment System</Platform></Game>" +
                "<GameAlternateName><DatabaseID>3</DatabaseID><AlternateName>Mario Brothers Super</AlternateName><Region>Europe</Region></GameAlternateName>" +
                "</ValtaLor>");
            try
            {
                LocalDb.MetadataFolder = folder;

                var byTitle = LocalDb.Search("legend of zelda", null, "nintendo entertainment system");
                var byFileName = LocalDb.Search(null, @"C:\Roms\Super Mario Bros. (USA) [!].nes", "Nintendo Entertainment System");
                var byAlternate = LocalDb.Search("Mario Brothers: Super", null, null, null, false, false);
                var otherPlatform = LocalDb.Search("Sonic the Hedgehog", null, "Nintendo Entertainment System");

                Assert.Equal(1, ((LocalDbSearchResult)byTitle.Single()).Game.ValtaLorDbId);
                Assert.Equal("Super Mario Bros.", byFileName.Single().Title);
                Assert.Equal(3, ((LocalDbSearchResult)byAlternate.Single()).Game.ValtaLorDbId);
                Assert.Empty(otherPlatform);
                Assert.Equal("Sega Genesis", LocalDb.GetValidPlatformName("sega genesis"));
                Assert.Equal("Single Player", LocalDb.GetGameById(1).GetPlayModeString());
                // the import wizards' platform list with its Show Default Platforms box: the database's platforms, for an empty library too
                Assert.Equal(new[] { "Nintendo Entertainment System", "Sega Genesis" }, new Data.DataManager(Path.Combine(folder, "library")).GetAllPlatformsWithDefaults(true).ToArray());
            }
            finally
            {
                LocalDb.MetadataFolder = Path.Combine(folder, "missing");
                Directory.Delete(folder, true);
            }

            Assert.Empty(LocalDb.Search("The Legend of Zelda", null, null));
        }
    }
}
