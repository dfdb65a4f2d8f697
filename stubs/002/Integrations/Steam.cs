// Stand-in for the Steam web API (a user's owned games by API key). No account can be reached here: nothing owned.
// Installed games are read from the Steam library's app manifests on disk, and the owned games' data applied to the
// library, by the real code (src/Unbroken/ValtaLor/Windows/Integrations/Steam.cs).
namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System.Collections.Generic;

    public static partial class Steam
    {
        /// <summary>The user's games by app id: none can be fetched here (null means they could not be read).</summary>
        public static Dictionary<int, OwnedSteamGameData> GetGamesForUser(string userName, string apiKey) => null;
    }
}
