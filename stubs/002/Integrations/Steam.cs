// Stand-in for the Steam web API (a user's owned games by API key, store details of a game).
// No account can be reached here: nothing owned, no store data. Installed games are read from the
// Steam library's app manifests on disk by the real code (src/Unbroken/ValtaLor/Windows/Integrations/Steam.cs).
namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System;
    using System.Collections.Generic;

    public static partial class Steam
    {
        /// <summary>The user's games by app id: none can be fetched here (null means they could not be read).</summary>
        public static Dictionary<int, OwnedSteamGameData> GetGamesForUser(string userName, string apiKey) => null;

        /// <summary>
        /// Brings a Steam game's achievement state up to date from the user's owned games; the per-achievement
        /// progress would come from the web API, which answers nothing here.
        /// </summary>
        public static void UpdateAchievementProgress(Unbroken.ValtaLor.Windows.Data.Game game, string appId, Dictionary<int, OwnedSteamGameData> ownedGames)
        {
            if (game == null || ownedGames == null || !int.TryParse(appId, out var id) || !ownedGames.TryGetValue(id, out var owned) || owned == null)
                return;

            game.HasSteamAchievements = owned.HasAchievements;
        }

        public class OwnedSteamGameData
        {
            public string Name { get; set; }

            public bool HasAchievements { get; set; }

            public int PlayTime { get; set; }

            public DateTime? LastPlayed { get; set; }
        }
    }
}
