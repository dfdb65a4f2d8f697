// Stand-in for the Xbox (Microsoft) account and its web API: sign-in and owned games.
// No account can be reached here: never logged in, nothing owned.
namespace Unbroken.ValtaLor.Windows.Integrations.Xbox
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public static class XboxAccountClient
    {
        public static Task<bool> Login() => Task.FromResult(false);

        public static Task<bool> GetIsUserLoggedIn() => Task.FromResult(false);

        public static Task<bool> RefreshTokens() => Task.FromResult(false);
    }

    public static class Xbox
    {
        /// <summary>The account's games: none without an account (null means they could not be read).</summary>
        public static List<XboxGame> GetOwnedGames() => null;

        public static Dictionary<string, string> GetOwnedGamesSimple(bool installedOnly) => new Dictionary<string, string>();
    }

    public class XboxGame
    {
        public string GameId { get; set; }

        public string Title { get; set; }

        public bool IsInstalled { get; set; }
    }
}
