namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// Finding the files in a platform's games folder that the library does not have yet, and choosing the best file
    /// of several versions of a game.
    /// </summary>
    public static class WinScanning
    {
        private static readonly object Sync = new object();
        private static HashSet<string> filePathCache = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Whether the paths of the library's files are cached; set to false to read them again.</summary>
        public static bool FilePathCachePopulated { get; set; }

        /// <summary>The best file to launch of several files of one game (preferred region first, then good dumps).</summary>
        public static string GetBestRomFileToUse(string platform, List<string> files)
        {
            if (files == null || files.Count == 0)
                return null;

            var romFiles = files.Select(f => new RomFile(Path.GetFileNameWithoutExtension(f), f, platform, null)).ToList();
            return RomFile.PrioritizeFiles(romFiles, Root.DataManager.Settings.Regions).First().FileName;
        }

        /// <summary>
        /// The files in the platform's games folder (and its subfolders) that the ROM import takes as games
        /// (<see cref="RomImportTask.GetRomFiles"/>) and that no game or additional application of the library launches,
        /// nor lies in a game's folder or root folder, leaving out the paths in <paramref name="items"/>.
        /// </summary>
        public static List<string> ScanForNewRoms(Platform platform, List<string> items)
        {
            var found = new List<string>();
            var folder = platform?.GetGamesFolderPath(true);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return found;

            HashSet<string> known;
            lock (Sync)
            {
                if (!FilePathCachePopulated)
                {
                    filePathCache = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var game in Root.DataManager.Games.Values)
                    {
                        // An MS-DOS game is its root folder with the program inside: every file under the folder is the game's
                        foreach (var path in new[] { game.ApplicationPath, game.RootFolder }.Concat(game.AdditionalApplications.Select(a => a.ApplicationPath)))
                        {
                            if (!string.IsNullOrWhiteSpace(path) && !path.Contains("://"))
                                filePathCache.Add(FileHelper.GetFullPath(path));
                        }
                    }

                    FilePathCachePopulated = true;
                }

                known = new HashSet<string>(filePathCache, StringComparer.OrdinalIgnoreCase);
            }

            foreach (var item in items ?? new List<string>())
            {
                if (!string.IsNullOrWhiteSpace(item))
                    known.Add(FileHelper.GetFullPath(item));
            }

            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var gameFolders = known.Where(p => p.StartsWith(root, StringComparison.OrdinalIgnoreCase) && Directory.Exists(p))
                .Select(p => p.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar).ToList();
            foreach (var full in RomImportTask.GetRomFiles(new[] { folder }))
            {
                if (!known.Contains(full) && !gameFolders.Any(f => full.StartsWith(f, StringComparison.OrdinalIgnoreCase)))
                    found.Add(full);
            }

            return found;
        }
    }
}
