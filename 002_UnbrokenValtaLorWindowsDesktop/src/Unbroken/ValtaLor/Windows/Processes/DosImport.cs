namespace Unbroken.ValtaLor.Windows.Processes
{
    using System.Collections.Generic;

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
