// Stand-in for the video server of the games database: the Big Box Cinematix game theme videos (their list and
// download addresses, for a registered user) and the platform videos. No server or account is reached here:
// no list, no address (null means the list could not be read).
namespace Unbroken.ValtaLor.Search
{
    using System.Collections.Generic;

    public static partial class LocalDb
    {
        /// <summary>The user's id on the video store: none without an account.</summary>
        public static string GetLBBStorePath() => null;

        /// <summary>The theme videos by platform, and the key to ask for their addresses: none can be fetched here.</summary>
        public static Dictionary<string, List<string>> GetGameThemeVideosList(string userId, ref string key) => null;

        /// <summary>The download address of a game's theme video: none can be fetched here.</summary>
        public static string GetGameThemeVideoUrl(string userId, string platform, string title, Dictionary<string, List<string>> videos, string key) => null;

        /// <summary>The platform videos by platform name, and the list's version: none can be fetched here.</summary>
        public static Dictionary<string, List<string>> GetPlatformVideos(string userId, out string version)
        {
            version = null;
            return null;
        }
    }
}
