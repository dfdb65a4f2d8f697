namespace Unbroken.ValtaLor.Windows.Integrations.Gog
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;

    /// <summary>
    /// GOG games on this computer: in a folder, as their goggame-&lt;id&gt;.info files say, and installed through
    /// GOG Galaxy, as its registry entries say.
    /// </summary>
    public static partial class Gog
    {
        /// <summary>GOG games found in the folder and its subfolders: GOG id to the game's folder.</summary>
        public static Dictionary<string, string> GetGogGamesFromDirectory(string directory, bool topOnly)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                return result;

            foreach (var file in Directory.EnumerateFiles(directory, "goggame-*.info", topOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories))
            {
                var id = ReadGameId(file);
                if (!string.IsNullOrEmpty(id) && !result.ContainsKey(id))
                    result.Add(id, Path.GetDirectoryName(file));
            }

            return result;
        }

        /// <summary>Games installed through GOG Galaxy: GOG id to name.</summary>
        public static Dictionary<string, string> GetInstalledAppIds()
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (var games = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\GOG.com\Games"))
                {
                    foreach (var id in games?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var game = games.OpenSubKey(id))
                            result[id] = game?.GetValue("gameName") as string ?? id;
                    }
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
            }

            return result;
        }

        private static string ReadGameId(string infoFile)
        {
            try
            {
                var match = Regex.Match(File.ReadAllText(infoFile), "\"gameId\"\\s*:\\s*\"(?<id>[^\"]+)\"");
                if (match.Success)
                    return match.Groups["id"].Value;
            }
            catch (IOException)
            {
            }

            var name = Path.GetFileNameWithoutExtension(infoFile);
            return name.StartsWith("goggame-", StringComparison.OrdinalIgnoreCase) ? name.Substring("goggame-".Length) : null;
        }
    }
}
