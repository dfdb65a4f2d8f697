using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    // The options pages themselves are WPF view models (not loadable under Mono); these test the rules they show.
    public class OptionsTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "vl-tests-" + Guid.NewGuid().ToString("N"));

        public OptionsTests()
        {
            NamingHelper.RootFolder = m_Root;
            Root.DataManager = new DataManager(m_Root);
        }

        public void Dispose()
        {
            if (Directory.Exists(m_Root))
            {
                Directory.Delete(m_Root, true);
            }
        }

        [Fact]
        public void SavedLanguageWithoutTextsFallsBackToEnglish()
        {
            Root.DataManager.Settings.Language = "xx-YY";
            Assert.Null(Culture.FindAvailableCultureCode("xx-YY"));
            Assert.Equal("en", Culture.FindAvailableCultureCode("en-GB"));

            Root.DataManager.Settings.Language = "en";
            Assert.Equal("en", Culture.GetActiveAvailableCultureCode());
        }

        [Fact]
        public void RegionListAddsTheLibrarysOwnRegionsOnceAfterTheUsualOnes()
        {
            Root.DataManager.Games.TryAdd("1", new Game { Title = "A", Platform = "NES", Region = "Oceania" });
            Root.DataManager.Games.TryAdd("2", new Game { Title = "B", Platform = "NES", Region = "japan" });

            var regions = Regions.GetList();

            Assert.Equal("Oceania", regions.Last());
            Assert.Single(regions, r => r.Equals("Japan", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void NewLibraryGivesEveryPriorityListItsDefault()
        {
            var settings = Root.DataManager.Settings;

            // what the Options priorities pages split
            Assert.All(typeof(Settings).GetProperties().Where(p => p.Name.EndsWith("TypePriorities")), p => Assert.NotNull(p.GetValue(settings)));
            Assert.Equal(DataManager.GetFrontImageDefaultPriorities().Split(','), settings.FrontImageTypes);
            Assert.Equal(DataManager.GetScreenshotImageDefaultPriorities().Split(','), settings.ScreenshotImageTypes);
            Assert.Empty(settings.Regions);
        }

        [Fact]
        public void PrioritiesSavedByOptionsAreTheOnesTheProgramPicks()
        {
            // as the Options pages save them
            Root.DataManager.Settings.FrontImageTypePriorities = "Fanart - Box - Front,Box - Front";
            Root.DataManager.Settings.RegionPriorities = "Europe,North America";
            Root.DataManager.Save(false);
            Root.DataManager = new DataManager(m_Root);

            var game = new Game { Id = "1", Title = "Pong", Platform = "NES" };
            foreach (var type in new[] { "Box - Front", "Fanart - Box - Front" })
            {
                var file = game.GetNextAvailableImageFilePath(".png", type, null);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, type);
            }

            Assert.Equal("Fanart - Box - Front", File.ReadAllText(game.GetActualFrontImages().Single()));
            Assert.Equal("Pong (Europe).nes", Unbroken.ValtaLor.Windows.Processes.WinScanning.GetBestRomFileToUse("NES", new() { "Pong (USA).nes", "Pong (Europe).nes" }));
        }

        private static string[] TitlesOnDisk(string root) => new DataManager(root).Games.Values.Select(g => g.Title).OrderBy(t => t).ToArray();

        private void SaveLibraryWithOneGame()
        {
            Root.DataManager.Games.TryAdd("1", new Game { Id = "1", Title = "Kept", Platform = "NES" });
            Root.DataManager.Save(false);
        }

        [Fact]
        public void RestoreWritesTheBackupsLibraryAndALaterSaveDoesNotWriteTheOldOneBack()
        {
            SaveLibraryWithOneGame();
            var backup = Path.Combine(m_Root, "Backups", "Mine" + DataBackup.Extension);
            Assert.True(DataBackup.Backup(backup, null));
            Root.DataManager.Games.TryAdd("2", new Game { Id = "2", Title = "Added later", Platform = "NES" });
            Root.DataManager.Save(false);

            Assert.True(DataBackup.Restore(backup, null));
            Assert.Equal(new[] { "Kept" }, TitlesOnDisk(m_Root));
            Root.DataManager.Save(false); // the closing save
            Assert.Equal(new[] { "Kept" }, TitlesOnDisk(m_Root));

            // the library it replaced is kept as a backup too
            var before = Directory.GetFiles(Path.Combine(m_Root, "Backups"), "Data before restore *" + DataBackup.Extension).Single();
            Assert.True(DataBackup.IsBackup(before));
        }

        [Fact]
        public void AFileThatIsNotABackupIsRefusedAndTheLibraryStays()
        {
            SaveLibraryWithOneGame();
            var notes = Path.Combine(m_Root, "notes" + DataBackup.Extension);
            File.WriteAllText(notes, "not an archive");

            Assert.False(DataBackup.Restore(notes, null));
            Assert.Equal(new[] { "Kept" }, TitlesOnDisk(m_Root));
        }

        [Fact]
        public void GameModelSettingsAreSavedWithTheGameAndKeepTheirSides()
        {
            var settings = new ModelSettings
            {
                ModelType = ModelType.JewelCase.Name,
                CoverColor = System.Drawing.Color.FromArgb(18, 52, 86),
                LogoRotation = "90,,270,",
                FullImageSpineWidth = 0.07,
            };
            Root.DataManager.Games.TryAdd("1", new Game { Id = "1", Title = "A", Platform = "NES", ModelSettings = settings });
            Root.DataManager.Save();
            Root.DataManager.Load();

            var loaded = ((Game)Root.DataManager.Games["1"]).ModelSettings;
            Assert.Equal(ModelType.JewelCase.Name, loaded.ModelType);
            Assert.Equal(System.Drawing.Color.FromArgb(18, 52, 86), loaded.CoverColor);
            Assert.Null(loaded.CaseColor);
            Assert.Equal(0.07, loaded.FullImageSpineWidth);
            Assert.True(loaded.ShouldDrawLogo("Right", out var right));
            Assert.Equal(270, right);
            Assert.False(loaded.ShouldDrawLogo("Top", out _));
            Assert.False(loaded.ShouldDrawSpine("Left", out _));
        }

        [Fact]
        public void StoredPasswordIsEncryptedAndReadBackOnlyWithTheSameSettingsId()
        {
            var id = Guid.NewGuid();
            var stored = Rijndael.Encrypt("s3cret pass", id, id);

            Assert.DoesNotContain("s3cret", stored);
            Assert.NotEqual(stored, Rijndael.Encrypt("s3cret pass", id, id));
            Assert.Equal("s3cret pass", Rijndael.Decrypt(stored, id, id));
            Assert.NotEqual("s3cret pass", Rijndael.Decrypt(stored, Guid.NewGuid(), Guid.NewGuid()));
        }

        [Fact]
        public void CleanUpFindsOnlyMediaFilesNoGameOfThePlatformUses()
        {
            Root.DataManager.Games.TryAdd("1", new Game { Id = "1", Title = "Super Game: Two", Platform = "NES" });
            var images = Path.Combine(m_Root, "Images", "NES", "Box - Front");
            Directory.CreateDirectory(images);
            var used = Path.Combine(images, NamingHelper.CoerceValidFileName("Super Game: Two") + "-01.png");
            var rough = Path.Combine(images, "super game two-02.png");
            var stray = Path.Combine(images, "Other Game-01.png");
            foreach (var file in new[] { used, rough, stray })
            {
                File.WriteAllText(file, "x");
            }

            Assert.Equal(new[] { rough, stray }.OrderBy(f => f), MediaCleanUp.FindUnusedFiles(new[] { "NES" }, true, false, false, false, false).OrderBy(f => f));
            Assert.Equal(new[] { stray }, MediaCleanUp.FindUnusedFiles(new[] { "NES" }, true, false, false, false, true));
            Assert.Empty(MediaCleanUp.FindUnusedFiles(new[] { "NES" }, false, true, true, true, false));
        }

    }
}
