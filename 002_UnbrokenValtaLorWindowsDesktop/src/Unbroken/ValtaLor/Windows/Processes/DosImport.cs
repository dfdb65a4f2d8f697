namespace Unbroken.ValtaLor.Windows.Processes
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Monitoring;

    /// <summary>An import of MS-DOS game folders, run through DOSBox.</summary>
    public class DosImportTask : ImportTask
    {
        public DosImportTask(ImportCopyMode copyMode, bool duplicates, bool searchLocalDb, bool findManual, bool findMounts, bool findSetup, bool findDosBoxConf,
            bool renameFolders, IEnumerable<string> emuMoviesMediaTypes, IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo,
            bool removeRoughDuplicates, int? mediaLimit)
            : base(copyMode, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
            FindMounts = findMounts;
            FindSetup = findSetup;
            FindDosBoxConf = findDosBoxConf;
            RenameFolders = renameFolders;
        }

        public bool FindMounts { get; set; }

        public bool FindSetup { get; set; }

        public bool FindDosBoxConf { get; set; }

        public bool RenameFolders { get; set; }

        /// <summary>
        /// Moves or copies (as CopyMode says) the game's folder into the platform's games folder, which is created when missing:
        /// named after the title (and year) when folders are renamed, else as it was, never onto an existing folder; the game's
        /// startup file and root folder then point there.
        /// </summary>
        public void MoveOrCopyGameFolder(Game setGame, string platform, GameDirectoryMonitor monitor)
        {
            string targetFolder;
            if (RenameFolders)
            {
                var label = setGame.Title;
                if (setGame.ReleaseDate != null)
                {
                    label += " [" + setGame.ReleaseDate.Value.Year.ToString(CultureInfo.InvariantCulture) + "]";
                }

                targetFolder = Path.Combine(FileHelper.GetFullPath(Root.DataManager.GetPlatformFolder(platform)),
                    NamingHelper.CoerceValidFileName(label));
            }
            else
            {
                targetFolder = Path.Combine(FileHelper.GetFullPath(Root.DataManager.GetPlatformFolder(platform)),
                    Path.GetFileName(setGame.RootFolder));
            }

            if (Directory.Exists(targetFolder))
            {
                targetFolder = FileHelper.GetIncrementedFolderName(targetFolder);
            }

            Paths.CreateDirectory(Path.GetDirectoryName(targetFolder));

            monitor?.IgnoreFile(setGame.RootFolder);
            monitor?.IgnoreFile(targetFolder);
            if (CopyMode == ImportCopyMode.Copy)
            {
                Paths.CopyFolder(FileHelper.GetFullPath(setGame.RootFolder), targetFolder);
            }
            else
            {
                Directory.Move(FileHelper.GetFullPath(setGame.RootFolder), targetFolder);
            }

            setGame.ApplicationPath =
                FileHelper.GetRelativePath(FileHelper.GetFullPath(setGame.ApplicationPath)
                    .Replace(FileHelper.GetFullPath(setGame.RootFolder), targetFolder));
            setGame.RootFolder = FileHelper.GetRelativePath(targetFolder);
        }
    }

    /// <summary>One MS-DOS game: its startup file and the folder it lives in.</summary>
    public class DosImportOperation : ImportOperation
    {
        public DosImportOperation(string name, string filePath, string rootFolderPath)
            : base(name, filePath)
        {
            RootFolderPath = rootFolderPath;
        }

        public string RootFolderPath { get; set; }
    }
}
