// Stand-in for the games database's media server (the database's game images, manuals, and the bezel sets).
// No server is reached here: it has no media for any game or platform.
namespace Unbroken.ValtaLor.Search
{
    using System.Collections.Generic;

    public static class GamesDatabaseMedia
    {
        /// <summary>The addresses of the database's images of the game, with their image types.</summary>
        public static Dictionary<string, string> GetImages(int databaseId) => new Dictionary<string, string>();

        public static string GetManualUrl(int databaseId) => null;

        public static string GetSystemBezelUrl(string platform) => null;

        public static string GetThemeBezelUrl(string platform, string applicationPath) => null;
    }
}
