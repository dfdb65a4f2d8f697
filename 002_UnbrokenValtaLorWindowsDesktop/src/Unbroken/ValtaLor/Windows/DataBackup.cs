namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Backups of the library and settings: the Data folder written to one archive, and put back from one (the Data folder
    /// it replaces is kept under Backups/).
    /// </summary>
    public static class DataBackup
    {
        /// <summary>Saves the library, then writes the Data folder to the archive; progress is reported in percent.</summary>
        public static bool Backup(string fileName, Action<double> progress)
        {
            var data = Root.DataManager;
            data.Save(false);
            progress?.Invoke(10);
            var written = SevenZip.CreateArchive(fileName, data.DataFolder, "*");
            progress?.Invoke(100);
            return written;
        }

        /// <summary>
        /// Replaces the Data folder with the one in the archive (written by <see cref="Backup"/>); false when the archive
        /// holds no library or could not be extracted, in which case the Data folder is left as it was.
        /// </summary>
        public static bool Restore(string fileName, Action<double> progress)
        {
            if (!File.Exists(fileName)
                || !SevenZip.GetFilePaths(fileName).Any(f => string.Equals(f, "Settings.xml", StringComparison.OrdinalIgnoreCase) || f.StartsWith("Platforms/", StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            var dataFolder = Path.GetFullPath(Root.DataManager.DataFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var restored = dataFolder + ".restore";
            if (Directory.Exists(restored))
            {
                Directory.Delete(restored, true);
            }

            if (!SevenZip.Extract(fileName, restored, percent => progress?.Invoke(percent * 0.9)))
            {
                Directory.Delete(restored, true);
                return false;
            }

            if (Directory.Exists(dataFolder))
            {
                var backups = Path.Combine(Path.GetDirectoryName(dataFolder), "Backups");
                Directory.CreateDirectory(backups);
                Directory.Move(dataFolder, Path.Combine(backups, "Data before restore " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture)));
            }

            Directory.Move(restored, dataFolder);
            progress?.Invoke(100);
            return true;
        }
    }
}
