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

            foreach (var file in Paths.GetFolderFiles(directory, "goggame-*.info", topOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories))
            {
                var id = ReadGameId(file);
                if (!string.IsNullOrEmpty(id) && !result.ContainsKey(id))
                    result.Add(id, Path.GetDirectoryName(file));
            }

            return result;
        }

        /// <summary>Games installed through GOG Galaxy: GOG id to "name|folder" (the automatic import splits the two at '|').</summary>
        public static Dictionary<string, string> GetInstalledAppIds()
        {
            try
            {
                using (var games = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\GOG.com\Games"))
                    return GetInstalledAppIds(games);
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
                return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        internal static Dictionary<string, string> GetInstalledAppIds(RegistryKey games)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var id in games?.GetSubKeyNames() ?? new string[0])
            {
                using (var game = games.OpenSubKey(id))
                    result[id] = (game?.GetValue("gameName") as string ?? id) + "|" + (game?.GetValue("path") as string);
            }

            return result;
        }

        /// <summary>Whether the game's GOG id is installed through GOG Galaxy, or its folder holds the game's goggame-&lt;id&gt;.info file.</summary>
        public static bool IsGameInstalled(Unbroken.ValtaLor.Data.GameBase game)
        {
            if (game == null || string.IsNullOrWhiteSpace(game.GogAppId))
                return false;

            if (GetInstalledAppIds().ContainsKey(game.GogAppId))
                return true;

            var folder = game.RootFolder;
            if (string.IsNullOrWhiteSpace(folder) && !string.IsNullOrWhiteSpace(game.ApplicationPath))
                folder = Path.GetDirectoryName(game.ApplicationPath);
            if (string.IsNullOrWhiteSpace(folder))
                return false;

            folder = Unbroken.ValtaLor.FileHelper.GetFullPath(folder);
            return Directory.Exists(folder) && File.Exists(Path.Combine(folder, "goggame-" + game.GogAppId + ".info"));
        }

        /// <summary>The installed game's program, from GOG Galaxy's registry entry (its "exe", else its folder's first .exe), or null.</summary>
        public static string GetGameApplicationPath(string gogAppId)
        {
            if (string.IsNullOrWhiteSpace(gogAppId))
                return null;

            try
            {
                using (var game = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\GOG.com\Games\" + gogAppId))
                {
                    if (game == null)
                        return null;

                    var exe = game.GetValue("exe") as string;
                    if (!string.IsNullOrWhiteSpace(exe))
                        return exe;

                    var folder = game.GetValue("path") as string;
                    if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                    {
                        foreach (var file in Directory.EnumerateFiles(folder, "*.exe", SearchOption.TopDirectoryOnly))
                            return file;
                    }
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
            }

            return null;
        }

        /// <summary>GOG Galaxy's GalaxyClient.exe, from its registry entry, or null when it is not installed.</summary>
        public static string GetGalaxyClientPath()
        {
            try
            {
                using (var paths = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\GOG.com\GalaxyClient\paths"))
                {
                    var folder = paths?.GetValue("client") as string;
                    var client = string.IsNullOrWhiteSpace(folder) ? null : Path.Combine(folder, "GalaxyClient.exe");
                    return client != null && File.Exists(client) ? client : null;
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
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
