// Stand-in for the RetroAchievements web service that matches platforms and games (console ids, game lists, game
// achievement data). No server is reached here: no platform has a console id, no console has games, and no game's
// achievement fields change.
namespace Unbroken.ValtaLor.Integrations.RetroAchievements
{
    using System;
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Data;

    public static class RetroAchievements
    {
        /// <summary>Extracts an archived ROM to a temporary file to hash it (set by the program at startup).</summary>
        public static Func<string, string> ExtractionAction { get; set; }

        /// <summary>The RetroAchievements console id of a platform; null: the server knows none.</summary>
        public static string GetConsoleId(string username, string apiKey, PlatformBase platform) => null;

        /// <summary>The ids of the RetroAchievements games of a console.</summary>
        public static List<string> GetGamesForConsole(string username, string apiKey, string consoleId) => new List<string>();

        /// <summary>Sets the game's RetroAchievements id and hash from the server's game list; the server has none.</summary>
        public static void UpdateRetroAchievementFields(string username, string apiKey, GameBase game, bool force, string consoleId)
        {
        }
    }
}
