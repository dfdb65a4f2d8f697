namespace Unbroken.ValtaLor.Windows.Integrations.EpicGames
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Epic games installed on this computer, as the launcher's manifests (Epic/EpicGamesLauncher/Data/Manifests/*.item) say.
    /// </summary>
    public static partial class Epic
    {
        internal static string ManifestsFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Epic", "EpicGamesLauncher", "Data", "Manifests");

        /// <summary>Installed games: app name (the Epic id) to display name.</summary>
        public static Dictionary<string, string> GetInstalledGames() => GetInstalledGames(ManifestsFolder);

        internal static Dictionary<string, string> GetInstalledGames(string manifestsFolder)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!Directory.Exists(manifestsFolder))
                return result;

            foreach (var file in Directory.GetFiles(manifestsFolder, "*.item"))
            {
                string text;
                try
                {
                    text = File.ReadAllText(file);
                }
                catch (IOException)
                {
                    continue;
                }

                // The launcher writes the manifest when the download starts (bIsIncompleteInstall until it is done), and one for
                // each installed DLC, whose MainGameAppName is its game's
                var appName = ReadString(text, "AppName");
                var mainGame = ReadString(text, "MainGameAppName");
                if (!string.IsNullOrEmpty(appName) && !result.ContainsKey(appName) && !Regex.IsMatch(text, "\"bIsIncompleteInstall\"\\s*:\\s*true")
                    && (string.IsNullOrEmpty(mainGame) || string.Equals(mainGame, appName, StringComparison.OrdinalIgnoreCase)))
                    result.Add(appName, ReadString(text, "DisplayName") ?? appName);
            }

            return result;
        }

        public static HashSet<string> GetInstalledGameIds() => new HashSet<string>(GetInstalledGames().Keys);

        private static string ReadString(string json, string name)
        {
            var match = Regex.Match(json, "\"" + name + "\"\\s*:\\s*\"(?<value>(?:[^\"\\\\]|\\\\.)*)\"");
            return match.Success ? Regex.Unescape(match.Groups["value"].Value) : null;
        }
    }
}
