// Stand-in for the RetroAchievements web API (user profile, leaderboard, completion progress, credential check).
// No server is reached here: the credentials are never accepted, and there is no profile, leaderboard or progress.
namespace Unbroken.ValtaLor.Windows
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Plugins.RetroAchievements;

    public static partial class RetroAchievementsApi
    {
        public static bool TestCredentials(string username, string apiKey) => false;

        /// <summary>The user's profile with the given numbers of recent games and achievements; null: no answer.</summary>
        public static UserSummary GetUserSummary(string username, string apiKey, int recentGamesCount, int recentAchievementsCount) => null;

        /// <summary>The top players (name, points).</summary>
        public static List<KeyValuePair<string, string>> GetGlobalLeaderboard(string username, string apiKey) => new List<KeyValuePair<string, string>>();

        public static List<GameCompletionProgress> GetAllUserCompletionProgress(string username, string apiKey, string user) => new List<GameCompletionProgress>();
    }
}
