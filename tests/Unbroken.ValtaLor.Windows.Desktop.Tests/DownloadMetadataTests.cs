using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class DownloadMetadataTests
    {
        private static DownloadMetadataTask Task(List<string> gameIds) =>
            new DownloadMetadataTask(gameIds, DownloadMode.NoOverwrite, true, null, null, false, false, false, false, false, false, false, null, false, false, true);

        // The wizard's ready page hands no ids when no game is selected: the download then runs over every game of the
        // library; with ids, over those games still in the library.
        [Fact]
        public void ADownloadWithoutGameIdsUpdatesAllGames()
        {
            var previous = Root.DataManager;
            Root.DataManager = new DataManager(Path.Combine(Path.GetTempPath(), "vl-download-" + Guid.NewGuid().ToString("N")));
            try
            {
                var games = new[] { "Doom", "Quake", "Hexen" }.Select(t => new Game { Title = t, Platform = "Windows" }).ToList();
                foreach (var game in games)
                    Root.DataManager.Games.TryAdd(game.Id, game);

                Assert.Equal(new[] { "Doom", "Hexen", "Quake" }, Task(null).GetGames().Select(g => g.Title).OrderBy(t => t).ToArray());
                Assert.Equal(new[] { "Quake" }, Task(new List<string> { games[1].Id, "gone" }).GetGames().Select(g => g.Title).ToArray());
            }
            finally
            {
                Root.DataManager = previous;
            }
        }
    }
}
