// Stand-in for the Epic Games account and its web API (sign-in, the account's library and store data).
// No account can be reached here: never logged in, empty library. Installed games are read from the
// launcher's manifests on disk by the real code (src/Unbroken/ValtaLor/Windows/Integrations/EpicGames/Epic.cs).
namespace Unbroken.ValtaLor.Windows.Integrations.EpicGames
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;

    public static partial class Epic
    {
        public static bool Login() => false;

        public static bool IsLoggedIn() => false;

        public static bool IsLoggedIn(out bool credentialsExpired)
        {
            credentialsExpired = false;
            return false;
        }

        /// <summary>The account's games by id: none without an account (null means they could not be read).</summary>
        public static Dictionary<string, EpicGame> GetLibraryDictionary() => null;

        public static Dictionary<string, string> GetLibraryGamesSimple() => new Dictionary<string, string>();
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models
{
    public class EpicGame
    {
        public string GameId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Developer { get; set; }

        public bool IsInstalled { get; set; }

        public GameImage[] Images { get; set; }

        public class GameImage
        {
            public string Type { get; set; }

            public string Url { get; set; }
        }
    }
}
