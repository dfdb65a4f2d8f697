// Stand-in for the games database's web service (cloud sign-in, star ratings, MAME high-score leaderboards).
// No server is reached here: sign-in is refused, no token is valid, ratings and high scores are not sent, and every list is empty.
namespace Unbroken.ValtaLor.Cloud
{
    using System.Collections.Generic;

    public static class GamesDatabase
    {
        /// <summary>The session token of the account; null when the sign-in fails.</summary>
        public static string SignIn(string email, string password) => null;

        public static bool ValidateToken(string token) => false;

        public static bool SetStarRating(string token, string installationId, int databaseId, float starRating) => false;

        /// <summary>Sends the hiscore plugin's file of a ROM set to the leaderboards; true when the server took it.</summary>
        public static bool UploadMameHighScores(string token, string installationId, string romName, byte[] hiscore) => false;

        public static List<object> DownloadMameGameLeaderboard(string romFile) => new List<object>();

        public static List<object> DownloadMameGameLeaderboardYearly(string romFile) => new List<object>();

        public static List<object> DownloadMameGameLeaderboardMonthly(string romFile) => new List<object>();

        public static List<object> DownloadMameGameLeaderboardWeekly(string romFile) => new List<object>();

        public static List<object> DownloadMameHighScoresForGamerTag(string gamerTag) => new List<object>();

        public static List<object> DownloadMameMostPopularGames() => new List<object>();

        public static List<object> DownloadMameTrendingGames() => new List<object>();

        public static List<object> DownloadMameTopPlayers() => new List<object>();
    }
}
