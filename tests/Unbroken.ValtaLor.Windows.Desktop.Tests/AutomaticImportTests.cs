using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class AutomaticImportTests
    {
        // A ROM dropped into the games folder of a platform added after the watching started is imported, and the
        // import is announced with its counts and the line of what was done (what the notification shows).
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
            (int Platforms, int Games, IList<string> Results) announcement = default;
            Action<int, int, IList<string>> handler = (platforms, games, results) =>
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

                Assert.True(announced.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(1, announcement.Platforms);
                Assert.Equal(1, announcement.Games);
                Assert.Contains(rom, Assert.Single(announcement.Results));
                var game = data.Games.Values.Single();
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
    }
}
