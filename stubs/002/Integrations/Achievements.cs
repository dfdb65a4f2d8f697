// Stand-in for the Steam and GOG achievement web APIs (a player's unlocked achievements of a game).
// No account can be reached here: no game has achievement data from them.
namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Windows.Data;

    public static partial class Steam
    {
        /// <summary>Reads the player's achievements of the Steam game; none can be read here.</summary>
        public static void UpdateAchievementProgress(Game game, string appId, Dictionary<int, OwnedSteamGameData> ownedGames)
        {
            game.HasSteamAchievements = false;
        }
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Gog
{
    using Unbroken.ValtaLor.Windows.Data;

    public static partial class Gog
    {
        /// <summary>Reads the player's achievements of the GOG game; none can be read here.</summary>
        public static void UpdateAchievementProgress(Game game, string gogGameId)
        {
            game.HasGogAchievements = false;
        }
    }
}
