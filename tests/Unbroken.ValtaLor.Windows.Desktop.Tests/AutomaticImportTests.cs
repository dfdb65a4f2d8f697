using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Processes;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Monitoring;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class AutomaticImportTests
    {
        // A ROM dropped into the games folder of a platform added after the watching started is imported, and the
        // import is announced with its counts and the line of what was done (what the notification shows), and hands on
        // the game added (for its metadata and media download).
        [Fact]
        public void ARomDroppedForAPlatformAddedLaterIsImportedAndAnnounced()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-autorom-" + Guid.NewGuid().ToString("N"));
            var previous = Root.DataManager;
            NamingHelper.RootFolder = root;
            var data = new DataManager(root);
            Root.DataManager = data;
            var monitor = new GameDirectoryMonitor();
            var announced = new ManualResetEventSlim();
            (int Platforms, IList<Game> Games, IList<string> Results) announcement = default;
            Action<int, IList<Game>, IList<string>> handler = (platforms, games, results) =>
            {
                announcement = (platforms, games, results);
                announced.Set();
            };
            GameDirectoryMonitor.GamesImported += handler;
            try
            {
                monitor.StartWatching();
                data.Platforms.TryAdd("Sega Genesis", new Platform("Sega Genesis"));
                data.Save();

                var rom = Path.Combine(root, "Games", "Sega Genesis", "Sonic the Hedgehog (USA).md");
                File.WriteAllText(rom, "rom");
                // Dropped with it, what the ROM import takes as no game: its save, and the track of a disc image (its sheet is the game)
                File.WriteAllText(Path.Combine(root, "Games", "Sega Genesis", "Sonic the Hedgehog (USA).sav"), "save");
                File.WriteAllText(Path.Combine(root, "Games", "Sega Genesis", "Sonic CD (USA) (Track 1).bin"), "track");
                File.WriteAllText(Path.Combine(root, "Games", "Sega Genesis", "Sonic CD (USA).cue"), "FILE \"Sonic CD (USA) (Track 1).bin\" BINARY\r\n");

                Assert.True(announced.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(1, announcement.Platforms);
                Assert.Equal(2, announcement.Results.Count);
                Assert.Equal(2, data.Games.Count);
                var game = data.Games.Values.Single(g => g.ApplicationPath.EndsWith(".md"));
                Assert.Contains(announcement.Results, r => r.Contains(rom));
                Assert.Contains(game, announcement.Games);
                Assert.Equal("Sega Genesis", game.Platform);
                Assert.Equal(Path.Combine("Games", "Sega Genesis", "Sonic the Hedgehog (USA).md"), game.ApplicationPath);
            }
            finally
            {
                GameDirectoryMonitor.GamesImported -= handler;
                monitor.StopWatching();
                Root.DataManager = previous;
                Directory.Delete(root, true);
            }
        }

        // The automatic import's GOG branches split what the GOG reader gives at '|' into the game's name and folder.
        [Fact]
        public void AnInstalledGogGameIsReadAsNameAndFolder()
        {
            var keyName = @"Software\vl-tests-" + Guid.NewGuid().ToString("N");
            try
            {
                using (var games = Registry.CurrentUser.CreateSubKey(keyName))
                {
                    using (var game = games.CreateSubKey("1207658924"))
                    {
                        game.SetValue("gameName", "The Witcher: Enhanced Edition");
                        game.SetValue("path", @"C:\GOG Games\The Witcher Enhanced Edition");
                    }

                    var split = Gog.GetInstalledAppIds(games)["1207658924"].Split(new[] { '|' }, 2);

                    Assert.Equal(new[] { "The Witcher: Enhanced Edition", @"C:\GOG Games\The Witcher Enhanced Edition" }, split);
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyName, false);
            }
        }

        // The stores' automatic import adds what the library lacks, once; a game the user deleted stays out.
        [Fact]
        public void TheStoresGamesFoundAreAddedOnceAndDeletedOnesStayOut()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-autostore-" + Guid.NewGuid().ToString("N"));
            var previous = Root.DataManager;
            NamingHelper.RootFolder = root;
            Root.DataManager = new DataManager(root);
            try
            {
                var portal = new Game { Title = "Portal", Platform = "Windows", ApplicationPath = "steam://rungameid/400" };
                Root.DataManager.Games.TryAdd(portal.Id, portal);
                Root.DataManager.IgnoredGameIds.TryAdd("steam://rungameid/620", null);
                var found = new Dictionary<string, AutoImportGame>
                {
                    ["steam://rungameid/400"] = new AutoImportGame { Title = "Portal", ApplicationPath = "steam://rungameid/400" },
                    ["steam://rungameid/620"] = new AutoImportGame { Title = "Portal 2", ApplicationPath = "steam://rungameid/620" },
                    ["gog://1207658924"] = new AutoImportGogGame { Title = "The Witcher", GogAppId = "1207658924", GameFolder = @"C:\GOG Games\The Witcher", IsInstalled = true }
                };

                var witcher = Assert.Single(AutomaticImports.AddGames(found));

                Assert.Equal("The Witcher", witcher.Title);
                Assert.Equal("Windows", witcher.Platform);
                Assert.Equal(@"C:\GOG Games\The Witcher", witcher.RootFolder);
                Assert.True(witcher.Installed);
                Assert.Equal(2, Root.DataManager.Games.Count);
                Assert.Empty(AutomaticImports.AddGames(found));
            }
            finally
            {
                Root.DataManager = previous;
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        // An EA game found (not installed, so nothing launches it yet) is added once, and once deleted it stays out.
        [Fact]
        public void AnEaGameFoundIsAddedOnceAndStaysOutOnceDeleted()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-autoea-" + Guid.NewGuid().ToString("N"));
            var previous = Root.DataManager;
            Root.DataManager = new DataManager(root);
            try
            {
                var found = new Dictionary<string, AutoImportGame> { ["ea://71171"] = new AutoImportGame { Title = "Mass Effect" } };

                var game = Assert.Single(AutomaticImports.AddGames(found));
                Assert.Empty(AutomaticImports.AddGames(found));

                Root.DataManager.Games.TryRemove(game.Id, out _);
                Root.DataManager.IgnoredGameIds.TryAdd(Desktop.MenuActions.DeleteMenuAction.GetIgnoreString(game), null);
                Assert.Empty(AutomaticImports.AddGames(found));
            }
            finally
            {
                Root.DataManager = previous;
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
