namespace Unbroken.ValtaLor.Windows
{
    /// <summary>A game the RetroAchievements user played lately (part of <see cref="UserSummary"/>).</summary>
    public class RecentlyPlayedGame
    {
        public string GameID { get; set; }

        public string Title { get; set; }

        public string ConsoleName { get; set; }

        /// <summary>The path of the game's icon on the RetroAchievements image server.</summary>
        public string ImageIcon { get; set; }

        public string LastPlayed { get; set; }
    }
}
