namespace Unbroken.ValtaLor.Windows
{
    using System.Collections.Generic;

    /// <summary>The RetroAchievements profile of a user, as the RetroAchievements web API gives it (numbers as its text).</summary>
    public class UserSummary
    {
        public string Username { get; set; }

        public string Motto { get; set; }

        public string MemberSince { get; set; }

        /// <summary>The path of the user's picture on the RetroAchievements site.</summary>
        public string UserPic { get; set; }

        public string Rank { get; set; }

        public string TotalPoints { get; set; }

        public List<RecentlyPlayedGame> RecentlyPlayed { get; set; } = new List<RecentlyPlayedGame>();

        /// <summary>The user's progress in each recently played game, by game id.</summary>
        public Dictionary<string, AwardedProgress> Awarded { get; set; } = new Dictionary<string, AwardedProgress>();

        /// <summary>The achievements of each recently played game by game id, then by achievement id.</summary>
        public Dictionary<string, Dictionary<string, Achievement>> RecentAchievements { get; set; } = new Dictionary<string, Dictionary<string, Achievement>>();

        /// <summary>How far the user is in one game.</summary>
        public class AwardedProgress
        {
            public string NumPossibleAchievements { get; set; }

            public string PossibleScore { get; set; }

            public string NumAchieved { get; set; }

            public string ScoreAchieved { get; set; }
        }
    }
}
