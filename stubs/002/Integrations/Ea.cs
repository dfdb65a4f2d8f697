// Stand-in for the EA app / Origin accounts and their web APIs (sign-in, owned games and their store data).
// No account can be reached here: never logged in, no token, nothing owned.
namespace Unbroken.ValtaLor.Windows.Integrations.Ea
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;

    public static class EaAccount
    {
        public static bool HasToken => false;

        public static bool Login() => false;

        public static void Logout()
        {
        }

        public static bool IsLoggedIn(out bool credentialsExpired)
        {
            credentialsExpired = false;
            return false;
        }

        /// <summary>The account's games by id: none without an account (null means they could not be read).</summary>
        public static Dictionary<string, EaGame> GetOwnedGames() => null;

        public static List<EaGame> GetOwnedGamesSimple(bool installedOnly) => new List<EaGame>();
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Ea.Models
{
    using System;
    using System.Collections.Generic;

    public class EaGame
    {
        public string AppId { get; set; }

        public string Title { get; set; }

        public bool IsInstalled { get; set; }

        public string Description { get; set; }

        public string Developer { get; set; }

        public string Publisher { get; set; }

        /// <summary>The genres, separated by semicolons.</summary>
        public string Genres { get; set; }

        public string Rating { get; set; }

        public DateTime? ReleaseDate { get; set; }

        public string PosterUrl { get; set; }

        public string BackgroundUrl { get; set; }

        public string ClearLogoUrl { get; set; }

        public string ManualUrl { get; set; }

        public List<string> ScreenshotUrls { get; set; }

        public string ApplicationPath { get; set; }

        public string RegistryKey { get; set; }

        /// <summary>Time played, as the account reports it.</summary>
        public long PlayTime { get; set; }

        public DateTime? LastPlayed { get; set; }
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Origin
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Windows.Integrations.Origin.Model;

    public static class OriginAccount
    {
        public static bool HasToken => false;

        public static bool Login() => false;

        public static void Logout()
        {
        }

        public static Dictionary<string, OriginGame> GetOwnedGames() => null;
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Origin.Model
{
    public class OriginGame
    {
        public string Title { get; set; }

        /// <summary>The game's id in the Origin/EA store (its offer id).</summary>
        public string OriginId { get; set; }

        public bool IsInstalled { get; set; }
    }
}
