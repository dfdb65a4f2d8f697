using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class RetroAchievementsProgressTests
    {
        // New RetroAchievements credentials (Options) read the user's progress into the library: a game the user has no
        // progress in (the stand-in server knows none) loses the progress it had, on disk too.
        [Fact]
        public void ProgressTheUserHasNotInAGameIsCleared()
        {
            var root = Path.Combine(Path.GetTempPath(), "vl-raprogress-" + Guid.NewGuid().ToString("N"));
            var previous = Root.DataManager;
            Root.DataManager = new DataManager(root);
            try
            {
                var game = new Game { Title = "Sonic", Platform = "Sega Genesis", RetroAchievementsId = "1", RetroAchievementsHardcoreProgress = 0.5f, RetroAchievementsSoftcoreProgress = 0.5f };
                Root.DataManager.Games.TryAdd(game.Id, game);
                Root.DataManager.Save(false);

                RetroAchievementsApi.UpdateAllGameProgress();

                var loaded = new DataManager(root).Games[game.Id];
                Assert.Null(loaded.RetroAchievementsHardcoreProgress);
                Assert.Null(loaded.RetroAchievementsSoftcoreProgress);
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
