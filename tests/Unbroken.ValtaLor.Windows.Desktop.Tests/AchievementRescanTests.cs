using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using ValtaLor.Writers;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class AchievementRescanTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "vl-cheevos-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_Root))
                Directory.Delete(m_Root, true);
        }

        [Fact]
        public void StoreGamesNeverScannedForAchievementsAskForTheScanAfterALoad()
        {
            var data = new DataManager(m_Root);
            var unscanned = new Game { Title = "Half-Life 2", Platform = "Windows", ApplicationPath = "steam://rungameid/220" };
            var scanned = new Game { Title = "Portal", Platform = "Windows", ApplicationPath = "steam://rungameid/400", HasSteamAchievements = false };
            data.Games.TryAdd(unscanned.Id, unscanned);
            data.Games.TryAdd(scanned.Id, scanned);
            data.Save(false);

            var loaded = new DataManager(m_Root);
            Root.DataManager = loaded;

            Assert.True(AchievementScanner.NeedsScan(loaded.Games.Values.Cast<Game>().ToList()));
            Assert.False(AchievementScanner.NeedsScan(new[] { (Game)loaded.Games[scanned.Id] }));
        }
    }
}
