namespace Unbroken.ValtaLor.Windows
{
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Plugins.RetroAchievements;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The program's use of the RetroAchievements web API (whose calls stand in stubs/002/RetroAchievements/RetroAchievementsApi.cs).
    /// </summary>
    public static partial class RetroAchievementsApi
    {
        /// <summary>
        /// Reads the user's completion progress into every game the library knows by its RetroAchievements id (none where
        /// the user has no progress in it), as the achievement scan does, and saves the games.
        /// </summary>
        public static void UpdateAllGameProgress()
        {
            var settings = Root.DataManager.Settings;
            var allGameProgress = GetAllUserCompletionProgress(settings.RetroAchievementsUsername, settings.RetroAchievementsApiKey, settings.RetroAchievementsUsername)
                ?.ToDictionary(p => p.GameId.ToString()) ?? new Dictionary<string, GameCompletionProgress>();
            foreach (var game in Root.DataManager.Games.Values.Where(g => g.RetroAchievementsId != null))
            {
                if (allGameProgress.TryGetValue(game.RetroAchievementsId, out var gameProgress))
                {
                    game.RetroAchievementsHardcoreProgress = (1f * gameProgress.NumAwardedHardcore) / gameProgress.MaxPossible;
                    game.RetroAchievementsSoftcoreProgress = (1f * gameProgress.NumAwarded) / gameProgress.MaxPossible;
                }
                else
                {
                    game.RetroAchievementsHardcoreProgress = null;
                    game.RetroAchievementsSoftcoreProgress = null;
                }

                DataManagerBase.MarkGamePlatformChanged(game);
            }

            Root.DataManager.Save(DataFile.Games);
        }
    }
}
