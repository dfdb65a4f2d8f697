namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Folders the program uses (temporary files, image caches, game save backups) and folder helpers.
    /// </summary>
    public static class Paths
    {
        public static string GetTempFolderPath()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ValtaLor");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetTempFilePath() => Path.Combine(GetTempFolderPath(), Guid.NewGuid().ToString("N") + ".tmp");

        public static string GetValtaLorImagesCacheFolderPath() => CreateDirectory(Path.Combine(NamingHelper.RootFolder, "Images", "Cache-ValtaLor"));

        public static string GetBigBoxImagesCacheFolderPath() => CreateDirectory(Path.Combine(NamingHelper.RootFolder, "Images", "Cache-BigBox"));

        /// <summary>Creates the folder when missing and returns it.</summary>
        public static string CreateDirectory(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The files of a folder matching a pattern; folders that cannot be read are skipped instead of failing.</summary>
        public static string[] GetFolderFiles(string folder, string pattern, SearchOption option)
        {
            var files = new List<string>();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return files.ToArray();
            }

            try
            {
                files.AddRange(Directory.GetFiles(folder, pattern));
                if (option == SearchOption.AllDirectories)
                {
                    foreach (var sub in Directory.GetDirectories(folder))
                    {
                        files.AddRange(GetFolderFiles(sub, pattern, option));
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }

            return files.ToArray();
        }

        /// <summary>Copies a folder with all its files and sub-folders.</summary>
        public static void CopyFolder(string sourceFolder, string targetFolder) => FileHelper.CopyFolderWithFilter(sourceFolder, targetFolder, "*", true);

        /// <summary>
        /// The next free path for a backup of a game save: Saves/&lt;platform&gt;/&lt;game file name&gt;/&lt;name&gt;-NN&lt;ext&gt;.
        /// </summary>
        public static string GetNextGameSavePath(string platform, string applicationPath, string extension)
        {
            var name = Path.GetFileNameWithoutExtension(applicationPath ?? string.Empty);
            var folder = CreateDirectory(Path.Combine(NamingHelper.RootFolder, "Saves", NamingHelper.CoerceValidFileName(platform ?? string.Empty), NamingHelper.CoerceValidFileName(name)));
            for (var i = 1; ; i++)
            {
                var path = Path.Combine(folder, $"{NamingHelper.CoerceValidFileName(name)}-{i:00}{extension}");
                if (!File.Exists(path))
                {
                    return path;
                }
            }
        }
    }
}
