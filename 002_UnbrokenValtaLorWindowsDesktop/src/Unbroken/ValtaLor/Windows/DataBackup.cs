namespace Unbroken.ValtaLor.Windows
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Backups of the library and settings: the Data folder written to one zip archive, and put back from one (the Data folder
    /// it replaces is kept as a backup under Backups/).
    /// </summary>
    public static class DataBackup
    {
        /// <summary>A backup is a zip archive and is named so.</summary>
        public const string Extension = ".zip";

        /// <summary>The file dialogs' filter for backups.</summary>
        public const string Filter = "Zip|*.zip";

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

        /// <summary>Whether the file is an archive that holds a library (settings or platforms), as <see cref="Backup"/> writes.</summary>
        public static bool IsBackup(string fileName)
        {
            try
            {
                return File.Exists(fileName)
                    && SevenZip.GetFilePaths(fileName).Any(f => string.Equals(f, "Settings.xml", StringComparison.OrdinalIgnoreCase) || f.StartsWith("Platforms/", StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                // not an archive that can be read
                Root.Logging.PublishIgnoredException(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces the Data folder with the one in the archive (written by <see cref="Backup"/>) and reads the library again
        /// from it, so that a later save writes the restored library, not the old one; false when the file is not a backup or
        /// could not be extracted, in which case the Data folder is left as it was.
        /// </summary>
        public static bool Restore(string fileName, Action<double> progress)
        {
            if (!IsBackup(fileName))
            {
                return false;
            }

            var dataFolder = Path.GetFullPath(Root.DataManager.DataFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var restored = dataFolder + ".restore";
            var old = dataFolder + ".old";
            foreach (var folder in new[] { restored, old }.Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }

            if (!SevenZip.Extract(fileName, restored, percent => progress?.Invoke(percent * 0.9)))
            {
                Directory.Delete(restored, true);
                return false;
            }

            if (Directory.Exists(dataFolder))
            {
                Directory.Move(dataFolder, old);
            }

            Directory.Move(restored, dataFolder);
            Root.DataManager.Load();
            if (Directory.Exists(old))
            {
                var backups = Path.Combine(Path.GetDirectoryName(dataFolder), "Backups");
                if (SevenZip.CreateArchive(Path.Combine(backups, "Data before restore " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture) + Extension), old, "*"))
                {
                    Directory.Delete(old, true);
                }
            }

            progress?.Invoke(100);
            return true;
        }
    }
}
