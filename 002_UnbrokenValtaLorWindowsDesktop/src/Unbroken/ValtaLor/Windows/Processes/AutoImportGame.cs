namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;

    /// <summary>A game that the automatic import found in a store's library or installed on this computer.</summary>
    public class AutoImportGame
    {
        public string Title { get; set; }

        /// <summary>What launches the game (a store's URL or the program's path).</summary>
        public string ApplicationPath { get; set; }

        public bool IsInstalled { get; set; }

        public bool HasAchievements { get; set; }

        public DateTime? LastPlayed { get; set; }

        /// <summary>The time played, in minutes.</summary>
        public int PlayTime { get; set; }

        /// <summary>The store's poster of the game and the image type it is saved under.</summary>
        public string PosterUrl { get; set; }

        public string PosterImageType { get; set; }

        /// <summary>The EA app's registry key of an installed EA game.</summary>
        public string EaRegistryKey { get; set; }
    }

    /// <summary>A GOG game found by the automatic import, with its GOG id and install folder.</summary>
    public class AutoImportGogGame : AutoImportGame
    {
        public string GogAppId { get; set; }

        public string GameFolder { get; set; }
    }
}
