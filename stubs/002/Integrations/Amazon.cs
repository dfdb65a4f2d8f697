// Stand-in for the Amazon Games account and its web API (sign-in, owned games).
// No account can be reached here: never logged in, nothing owned. The games installed through the Amazon Games app
// are read from its install database by the real code (src/Unbroken/ValtaLor/Windows/Integrations/Amazon/AmazonGames.cs).
namespace Unbroken.ValtaLor.Windows.Integrations.Amazon
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;

    public static class AmazonAccount
    {
        public static bool Login() => false;

        public static void ClearToken()
        {
        }

        public static bool GetIsUserLoggedIn() => false;

        public static bool GetIsUserLoggedIn(out bool hasExpiredTokens)
        {
            hasExpiredTokens = false;
            return false;
        }
    }

    public static partial class AmazonGames
    {
        /// <summary>The account's games: none without an account (null means the library could not be read).</summary>
        public static List<AmazonGame> GetLibraryGames() => null;
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Amazon.Models
{
    using System.Collections.Generic;

    public class AmazonGame
    {
        public string GameId { get; set; }

        public string Title { get; set; }

        public bool IsInstalled { get; set; }

        public string PosterUrl { get; set; }

        public List<string> Backgrounds { get; set; }

        public List<string> Screenshots { get; set; }
    }
}
