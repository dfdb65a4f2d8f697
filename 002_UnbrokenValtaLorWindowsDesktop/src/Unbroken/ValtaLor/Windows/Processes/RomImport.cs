namespace Unbroken.ValtaLor.Windows.Processes
{
    using System.Collections.Generic;

    /// <summary>An import of ROM files for emulated platforms.</summary>
    public class RomImportTask : ImportTask
    {
        public RomImportTask(ImportCopyMode copyMode, bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes,
            IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool removeRoughDuplicates, int? mediaLimit)
            : base(copyMode, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
        }

        public bool CopyToSubfolders { get; set; }

        public bool CopyAllFilesWithSameNames { get; set; }

        public bool UseFolderNames { get; set; }

        public bool UseMameData { get; set; }

        public List<string> TaskResults { get; } = new List<string>();
    }

    /// <summary>One ROM file (or set of combined files) with what the MAME data says of it.</summary>
    public class RomImportOperation : ImportOperation
    {
        public RomImportOperation(string name, string filePath)
            : base(name, filePath)
        {
        }

        public List<string> CombinedRomFileNames { get; set; }

        public string EmulatorId { get; set; }

        public string CloneOf { get; set; }

        public string Developer { get; set; }

        public string Publisher { get; set; }

        public string PlayMode { get; set; }

        public string Region { get; set; }

        public string Series { get; set; }

        public string Status { get; set; }

        public string Year { get; set; }
    }

    /// <summary>An import of Windows games (programs and shortcuts).</summary>
    public class WindowsImportTask : ImportTask
    {
        public WindowsImportTask(ImportCopyMode copyMode, bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes,
            IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool removeRoughDuplicates, int? mediaLimit)
            : base(copyMode, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
        }
    }
}
