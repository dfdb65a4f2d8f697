using System;
using System.Text.RegularExpressions;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Turns a store game's launch link (its application path) into the store client's link that installs or
    /// uninstalls it: Steam, Epic Games (install only), Ubisoft Connect and GOG Galaxy (its game page does both).
    /// Anything else (files, unknown links) has none.
    /// </summary>
    internal static class StoreInstallLinks
    {
        private static readonly Regex Steam = new Regex(@"^steam://(rungameid|run|launch)/(?<id>\d+)", RegexOptions.IgnoreCase);
        private static readonly Regex Epic = new Regex(@"^com\.epicgames\.launcher://apps/(?<id>[^?/]+)", RegexOptions.IgnoreCase);
        private static readonly Regex Uplay = new Regex(@"^uplay://launch/(?<id>\d+)", RegexOptions.IgnoreCase);
        private static readonly Regex Gog = new Regex(@"^goggalaxy://\w+/(?<id>\d+)", RegexOptions.IgnoreCase);

        public static string GetInstallLink(string applicationPath, string gogAppId = null)
        {
            var path = applicationPath?.Trim() ?? string.Empty;
            Match match;
            if ((match = Steam.Match(path)).Success)
                return "steam://install/" + match.Groups["id"].Value;
            if ((match = Epic.Match(path)).Success)
                return "com.epicgames.launcher://apps/" + match.Groups["id"].Value + "?action=install";
            if ((match = Uplay.Match(path)).Success)
                return "uplay://install/" + match.Groups["id"].Value;
            return GetGogLink(path, gogAppId);
        }

        public static string GetUninstallLink(string applicationPath, string gogAppId = null)
        {
            var path = applicationPath?.Trim() ?? string.Empty;
            Match match;
            if ((match = Steam.Match(path)).Success)
                return "steam://uninstall/" + match.Groups["id"].Value;
            if ((match = Uplay.Match(path)).Success)
                return "uplay://uninstall/" + match.Groups["id"].Value;
            return GetGogLink(path, gogAppId);
        }

        private static string GetGogLink(string path, string gogAppId)
        {
            var match = Gog.Match(path);
            var id = match.Success ? match.Groups["id"].Value : gogAppId?.Trim();
            return string.IsNullOrEmpty(id) ? null : "goggalaxy://openGameView/" + id;
        }
    }
}
