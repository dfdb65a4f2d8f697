namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;

    /// <summary>A game found by a search of the games database.</summary>
    public class SearchResult
    {
        public string Title { get; set; }
    }

    /// <summary>A game found in the local copy of the games database.</summary>
    public class LocalDbSearchResult : SearchResult
    {
        public LocalDbSearchResultGame Game { get; set; }

        public string Platform { get; set; }
    }

    /// <summary>A game's record in the local copy of the games database.</summary>
    public class LocalDbSearchResultGame
    {
        public int ValtaLorDbId { get; set; }

        public string Title { get; set; }

        public string Platform { get; set; }

        public string Overview { get; set; }

        public DateTime? ReleaseDate { get; set; }

        public string ReleaseType { get; set; }

        public string Developer { get; set; }

        public string Publisher { get; set; }

        public List<string> Genres { get; set; } = new List<string>();

        /// <summary>The most players at once, as the database writes it (a number).</summary>
        public string Players { get; set; }

        public bool Cooperative { get; set; }

        public string Region { get; set; }

        public float CommunityRating { get; set; }

        public int CommunityRatingCount { get; set; }

        public string Esrb { get; set; }

        public string VideoUrl { get; set; }

        public string WikipediaUrl { get; set; }

        public string WikipediaId { get; set; }

        public int? SteamAppId { get; set; }

        /// <summary>The file name that starts the game (MS-DOS games), when the database knows it.</summary>
        public string StartupFile { get; set; }

        public List<LocalDbSearchResultGameAlternateTitle> AlternateTitles { get; } = new List<LocalDbSearchResultGameAlternateTitle>();

        /// <summary>The play mode as the library writes it: single or multiplayer, and cooperative.</summary>
        public string GetPlayModeString()
        {
            if (!int.TryParse(Players?.Trim(), out var players))
                return null;

            var mode = players > 1 ? "Multiplayer" : "Single Player";
            return Cooperative ? mode + "; Cooperative" : mode;
        }
    }

    /// <summary>Another title a game is known by, in a region.</summary>
    public class LocalDbSearchResultGameAlternateTitle
    {
        public string Title { get; set; }

        public string Region { get; set; }
    }

    /// <summary>A platform of the games database.</summary>
    public class LocalDbPlatform
    {
        public string Name { get; set; }

        public bool IsEmulated { get; set; }

        public bool UseMameFiles { get; set; }

        // the platform's facts, shown in the platform details

        public DateTime? ReleaseDate { get; set; }

        public string Developer { get; set; }

        public string Manufacturer { get; set; }

        public string Cpu { get; set; }

        public string Memory { get; set; }

        public string Graphics { get; set; }

        public string Sound { get; set; }

        public string Display { get; set; }

        public string Media { get; set; }

        public string MaxControllers { get; set; }
    }
}
