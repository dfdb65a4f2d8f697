using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class DataManagerTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "vl-tests-" + Guid.NewGuid().ToString("N"));

        public DataManagerTests()
        {
            NamingHelper.RootFolder = m_Root;
        }

        public void Dispose()
        {
            if (Directory.Exists(m_Root))
            {
                Directory.Delete(m_Root, true);
            }
        }

        private static Game AddGame(DataManager data, string title, string platform, string applicationPath = null)
        {
            var game = new Game { Title = title, Platform = platform, ApplicationPath = applicationPath };
            data.Games.TryAdd(game.Id, game);
            data.Platforms.GetOrAdd(platform, s => new Platform(s));
            return game;
        }

        [Fact]
        public void LibraryAndSettingsSurviveSaveAndFreshLoad()
        {
            var data = new DataManager(m_Root);
            var mario = AddGame(data, "Super Mario Bros.", "Nintendo Entertainment System", @"Games\NES\Super Mario Bros. (USA).nes");
            mario.Genres.Add("Platform");
            mario.AlternateNames.Add(new AlternateName(mario.Id, "Super Mario", "Japan"));
            mario.StarRatingFloat = 4.5f;
            mario.ReleaseDate = new DateTime(1985, 9, 13);
            mario.Installed = false;
            mario.AdditionalApplications.Add(new AdditionalApplication(mario.Id) { Name = "Play Japan Version", Region = "Japan", Priority = 1 });
            var sonic = AddGame(data, "Sonic the Hedgehog", "Sega Genesis");
            var playlist = new Playlist("Favourites");
            playlist.AddGame(mario);
            data.Playlists.TryAdd(playlist.PlaylistId, playlist);
            var emulator = new Emulator { Title = "RetroArch", ApplicationPath = @"Emulators\RetroArch\retroarch.exe" };
            emulator.Platforms.Add(new EmulatorPlatform { Platform = "Nintendo Entertainment System", IsDefault = true, CommandLine = "-L nestopia" });
            data.Emulators.TryAdd(emulator.Id, emulator);
            data.Settings.Theme = "Dark";
            data.Settings.ShowSideBar = false;
            data.Settings.FormSizeX = 1280;
            data.Settings.DarkBackgroundColor = Color.FromArgb(255, 1, 2, 3);
            data.Settings.FrontImageTypePriorities = "Box - Front";
            data.Settings.SteamAutoImport = Settings.AutomatedImport.InstalledOnly;
            data.Save(false);

            var loaded = new DataManager(m_Root);

            Assert.Equal(2, loaded.Games.Count);
            var game = Assert.IsType<Game>(loaded.Games[mario.Id]);
            Assert.Equal("Super Mario Bros.", game.Title);
            Assert.Equal("Nintendo Entertainment System", game.Platform);
            Assert.Equal(new[] { "Platform" }, game.Genres);
            Assert.Equal("Japan", game.AlternateNames.Single().Region);
            Assert.Equal(4.5f, game.StarRatingFloat);
            Assert.Equal(new DateTime(1985, 9, 13), game.ReleaseDate);
            Assert.False(game.Installed);
            Assert.Null(loaded.Games[sonic.Id].Installed);
            Assert.Equal("Play Japan Version", Assert.IsType<AdditionalApplication>(game.AdditionalApplications.Single()).Name);
            Assert.Equal(new[] { "Nintendo Entertainment System", "Sega Genesis" }, loaded.Platforms.Keys.OrderBy(k => k));
            Assert.Equal(mario.Id, loaded.Playlists[playlist.PlaylistId].Games.Single().GameId);
            Assert.Equal("-L nestopia", loaded.Emulators[emulator.Id].Platforms.Single().CommandLine);
            Assert.Equal("Dark", loaded.Settings.Theme);
            Assert.False(loaded.Settings.ShowSideBar);
            Assert.Equal(1280, loaded.Settings.FormSizeX);
            Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), loaded.Settings.DarkBackgroundColor.ToArgb());
            Assert.Equal(new[] { "Box - Front" }, loaded.Settings.FrontImageTypes);
            Assert.Equal(Settings.AutomatedImport.InstalledOnly, loaded.Settings.SteamAutoImport);
            Assert.Equal(data.Settings.Id, loaded.Settings.Id);
        }

        [Fact]
        public void ReloadIfNeededReadsWhatAnotherProgramSavedSinceTheLoad()
        {
            var ours = new DataManager(m_Root);
            var theirs = new DataManager(m_Root);
            AddGame(theirs, "Doom", "MS-DOS");
            Thread.Sleep(50);
            theirs.Save(false);

            ours.ReloadIfNeeded();

            Assert.Equal("Doom", ours.Games.Values.Single().Title);
        }

        [Fact]
        public void RomFilesAnswersFromThePlatformFoldersReadBeforeTheAudit()
        {
            var data = new DataManager(m_Root);
            Root.DataManager = data;
            AddGame(data, "Super Mario Bros.", "Nintendo Entertainment System");
            var folder = ((Platform)data.Platforms["Nintendo Entertainment System"]).GetGamesFolderPath(true);
            Directory.CreateDirectory(Path.Combine(folder, "USA"));
            var rom = Path.Combine(folder, "USA", "Super Mario Bros..nes");
            File.WriteAllText(rom, "rom");

            Search.RomFiles.PopulateFiles();
            File.WriteAllText(Path.Combine(folder, "added later.nes"), "rom");

            Assert.True(Search.RomFiles.Exists(rom));
            Assert.False(Search.RomFiles.Exists(Path.Combine(folder, "added later.nes")));
            Assert.False(Search.RomFiles.Exists(Path.Combine(folder, "Zelda.nes")));
            Assert.True(Search.RomFiles.Exists(typeof(DataManagerTests).Assembly.Location));
            // a game that is a folder (a PS3 game) is there too, inside a platform folder or elsewhere
            Assert.True(Search.RomFiles.Exists(Path.Combine(folder, "USA")));
            Assert.True(Search.RomFiles.Exists(Path.GetDirectoryName(typeof(DataManagerTests).Assembly.Location)));
        }

        [Fact]
        public void MissingFilesMeanEmptyLibraryWithDefaultSettings()
        {
            var data = new DataManager(m_Root);

            Assert.Empty(data.Games);
            Assert.Empty(data.Platforms);
            Assert.Equal("Default", data.Settings.Theme);
            Assert.Equal("Default", data.Settings.PauseTheme);
        }

        [Fact]
        public void ASettingThatNoLongerReadsKeepsItsDefaultAndTheOthersLoad()
        {
            Directory.CreateDirectory(Path.Combine(m_Root, "Data"));
            File.WriteAllText(Path.Combine(m_Root, "Data", "Settings.xml"),
                "<Settings><BackgroundFade>4294967296</BackgroundFade><DialogContrastMultiplier>high</DialogContrastMultiplier><Theme>Dark</Theme></Settings>");

            var data = new DataManager(m_Root);

            Assert.Equal("Dark", data.Settings.Theme);
            Assert.Equal(200, data.Settings.BackgroundFade);
            Assert.Equal(1.0f, data.Settings.DialogContrastMultiplier);
        }

        [Fact]
        public void RemovingPlatformRemovesItsTreePlacesAndEmulatorLinks()
        {
            var data = new DataManager(m_Root);
            AddGame(data, "Pac-Man", "Arcade");
            var platform = data.GetPlatform("Arcade");
            var parent = new Parent("Arcade", null, null, null, null, "Classics");
            data.Parents.TryAdd(parent.Id, parent);
            var emulator = new Emulator { Title = "MAME" };
            emulator.Platforms.Add(new EmulatorPlatform { Platform = "Arcade", IsDefault = true });
            data.Emulators.TryAdd(emulator.Id, emulator);

            Assert.True(data.TryRemovePlatform(platform));

            Assert.False(data.Platforms.ContainsKey("Arcade"));
            Assert.Empty(data.Parents);
            Assert.Empty(emulator.Platforms);
            Assert.False(data.TryRemovePlatform(platform));
        }

        [Fact]
        public void FindsGamesByStoreIdInPathOrAdditionalApplication()
        {
            var data = new DataManager(m_Root);
            AddGame(data, "Portal", "Windows", "steam://rungameid/400");
            var witcher = AddGame(data, "The Witcher", "Windows", @"Games\Witcher\witcher.exe");
            witcher.AdditionalApplications.Add(new AdditionalApplication(witcher.Id) { ApplicationPath = "com.epicgames.launcher://apps/abc123?action=launch&silent=true" });

            Assert.True(data.ContainsSteamAppId(400));
            Assert.False(data.ContainsSteamAppId("40"));
            Assert.True(data.ContainsEpicGameId("abc123"));
            Assert.False(data.ContainsAnyGogAppId());
            Assert.True(data.ContainsGameApplicationPath(Path.Combine(m_Root, "Games", "Witcher", "witcher.exe")));
            Assert.True(data.ContainsGameTitleAndPlatform("Witcher, The", "windows"));
        }

        [Fact]
        public void DefaultEmulatorIsTheOneMarkedDefaultElseTheFirstForThePlatform()
        {
            var data = new DataManager(m_Root);
            var first = new Emulator { Title = "A Emulator" };
            first.Platforms.Add(new EmulatorPlatform { Platform = "Sega Genesis" });
            var marked = new Emulator { Title = "B Emulator" };
            marked.Platforms.Add(new EmulatorPlatform { Platform = "Sega Genesis", IsDefault = true });
            marked.Platforms.Add(new EmulatorPlatform { Platform = "Sega CD" });
            data.Emulators.TryAdd(first.Id, first);
            data.Emulators.TryAdd(marked.Id, marked);

            Assert.Same(marked, data.GetDefaultEmulatorForPlatform("Sega Genesis"));
            Assert.Same(marked, data.GetDefaultEmulatorForPlatform("Sega CD"));
            Assert.Null(data.GetDefaultEmulatorForPlatform("Atari 2600"));

            // the emulator dialog's OK: the one marked last is the platform's only default
            first.Platforms[0].IsDefault = true;
            data.KeepOneDefaultEmulator(first);
            marked.Platforms[0].IsDefault = true;
            data.KeepOneDefaultEmulator(marked);
            Assert.Same(marked, data.GetDefaultEmulatorForPlatform("Sega Genesis"));
            Assert.False(first.Platforms[0].IsDefault);
        }

        [Fact]
        public void FileNamesGiveTitleRegionAndDisc()
        {
            Assert.Equal("The Legend of Zelda", NamingHelper.GetTitleFromFileName(@"C:\Roms\Legend of Zelda, The (USA) [!].nes"));
            Assert.Equal("USA", NamingHelper.GetRegionFromFileName("Legend of Zelda, The (USA).nes"));
            Assert.Equal(2, NamingHelper.ParseDiscNumberFromFileName("Final Fantasy VII (Disc 2).bin"));
            Assert.Equal(NamingHelper.GetTitleForComparing("The Legend of Zelda"), NamingHelper.GetTitleForComparing("Legend of Zelda, The"));
        }
    }
}
