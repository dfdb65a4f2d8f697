namespace Unbroken.ValtaLor.Windows.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The files found under the platforms' games folders, read in one pass (before the audit) so that checking whether
    /// each game's file is on disk does not ask the disk once per game.
    /// </summary>
    public static class RomFiles
    {
        private static HashSet<string> s_Files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static HashSet<string> s_Folders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads again the files and folders under every platform's games folder (and its subfolders).</summary>
        public static void PopulateFiles()
        {
            var files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var folders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var platforms = Root.DataManager?.Platforms.Values.OfType<Platform>() ?? Enumerable.Empty<Platform>();
            foreach (var folder in platforms.Select(p => p.GetGamesFolderPath(true)).Where(Directory.Exists).Select(Normalize).Distinct())
            {
                try
                {
                    files.UnionWith(Directory.EnumerateFileSystemEntries(folder, "*", SearchOption.AllDirectories).Select(Normalize));
                    folders.Add(folder);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Root.Logging?.PublishIgnoredException(ex);
                }
            }

            s_Files = files;
            s_Folders = folders;
        }

        /// <summary>Whether a file (or a game that is a folder) exists: answered from the files read when it lies under a folder read, else from the disk.</summary>
        public static bool Exists(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath) || fullPath.IndexOf("://", StringComparison.Ordinal) >= 0)
                return false;
            var path = Normalize(fullPath);
            if (s_Files.Contains(path))
                return true;
            for (var folder = Path.GetDirectoryName(path); !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder))
            {
                if (s_Folders.Contains(folder))
                    return false;
            }

            return File.Exists(path) || Directory.Exists(path);
        }

        private static string Normalize(string path) => Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
    }
}
