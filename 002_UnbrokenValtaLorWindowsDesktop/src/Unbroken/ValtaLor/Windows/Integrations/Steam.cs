namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;

    /// <summary>
    /// Steam games installed on this computer, as the Steam libraries' app manifests (steamapps/appmanifest_*.acf) say.
    /// </summary>
    public static partial class Steam
    {
        private static readonly Regex KeyValue = new Regex("^\\s*\"(?<key>[^\"]+)\"\\s+\"(?<value>[^\"]*)\"", RegexOptions.Multiline);

        /// <summary>The Steam folder, from the registry (on Windows), or null.</summary>
        internal static string SteamPath
        {
            get
            {
                try
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam"))
                        return (key?.GetValue("SteamPath") as string)?.Replace('/', Path.DirectorySeparatorChar);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>Installed games: app id to name, from every Steam library's manifests.</summary>
        public static Dictionary<string, string> GetInstalledAppIds() => GetInstalledAppIds(SteamPath);

        internal static Dictionary<string, string> GetInstalledAppIds(string steamPath)
        {
            var result = new Dictionary<string, string>();
            foreach (var library in GetLibraryFolders(steamPath))
            {
                var steamApps = Path.Combine(library, "steamapps");
                if (!Directory.Exists(steamApps))
                    continue;

                foreach (var manifest in Directory.GetFiles(steamApps, "appmanifest_*.acf"))
                {
                    // Steam writes the manifest when the download starts: StateFlags is a bit field whose 4 (FullyInstalled) comes once
                    // the game is playable (a first download, 1026, lacks it); an installed game being updated keeps it beside the update bits
                    var values = ReadValues(manifest);
                    if (values.TryGetValue("appid", out var appId) && !result.ContainsKey(appId)
                        && values.TryGetValue("StateFlags", out var flags) && int.TryParse(flags, out var state) && (state & 4) != 0)
                        result.Add(appId, values.TryGetValue("name", out var name) ? name : appId);
                }
            }

            return result;
        }

        public static bool AppIsInstalled(string appId) => !string.IsNullOrEmpty(appId) && GetInstalledAppIds().ContainsKey(appId);

        /// <summary>Brings a Steam game's achievement state up to date from the user's owned games (as the web API gave them).</summary>
        public static void UpdateAchievementProgress(Unbroken.ValtaLor.Windows.Data.Game game, string appId, Dictionary<int, OwnedSteamGameData> ownedGames)
        {
            if (game == null || ownedGames == null || !int.TryParse(appId, out var id) || !ownedGames.TryGetValue(id, out var owned) || owned == null)
                return;

            game.HasSteamAchievements = owned.HasAchievements;
        }

        private static IEnumerable<string> GetLibraryFolders(string steamPath)
        {
            if (string.IsNullOrEmpty(steamPath) || !Directory.Exists(steamPath))
                return Enumerable.Empty<string>();

            var folders = new List<string> { steamPath };
            var libraryFile = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");
            if (File.Exists(libraryFile))
            {
                foreach (Match match in KeyValue.Matches(File.ReadAllText(libraryFile)))
                {
                    if (match.Groups["key"].Value.Equals("path", StringComparison.OrdinalIgnoreCase))
                        folders.Add(match.Groups["value"].Value.Replace("\\\\", "\\"));
                }
            }

            return folders.Distinct(StringComparer.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> ReadValues(string file)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (Match match in KeyValue.Matches(File.ReadAllText(file)))
                {
                    if (!values.ContainsKey(match.Groups["key"].Value))
                        values.Add(match.Groups["key"].Value, match.Groups["value"].Value);
                }
            }
            catch (IOException)
            {
            }

            return values;
        }

        /// <summary>A game the user owns, as the Steam web API describes it.</summary>
        public class OwnedSteamGameData
        {
            public string Name { get; set; }

            public bool HasAchievements { get; set; }

            public int PlayTime { get; set; }

            public DateTime? LastPlayed { get; set; }
        }
    }
}
