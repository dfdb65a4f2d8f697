namespace Unbroken.ValtaLor.Windows.Processes
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// What an import wizard asked for: the operations per platform, whether files are copied or moved,
    /// which metadata and media to fetch; and what the import did (games made, errors, cancelled).
    /// </summary>
    public class ImportTask
    {
        public ImportTask(ImportCopyMode copyMode, bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes,
            IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool removeRoughDuplicates, int? mediaLimit)
        {
            CopyMode = copyMode;
            Duplicates = duplicates;
            SearchLocalDb = searchLocalDb;
            FindManual = findManual;
            EmuMoviesMediaTypes = emuMoviesMediaTypes?.Where(t => !string.IsNullOrEmpty(t)).ToList() ?? new List<string>();
            ImageTypesToDownload = imageTypesToDownload?.ToList() ?? new List<string>();
            DownloadBigBoxCinematixGameThemeVideo = downloadBigBoxCinematixGameThemeVideo;
            RemoveRoughDuplicates = removeRoughDuplicates;
            MediaLimit = mediaLimit;
        }

        /// <summary>The operations to run, by the platform the games go to.</summary>
        public ConcurrentDictionary<string, ConcurrentBag<ImportOperation>> Operations { get; } = new ConcurrentDictionary<string, ConcurrentBag<ImportOperation>>();

        public ImportCopyMode CopyMode { get; set; }

        /// <summary>Whether games already in the library are imported again.</summary>
        public bool Duplicates { get; set; }

        public bool SearchLocalDb { get; set; }

        public bool FindManual { get; set; }

        public List<string> EmuMoviesMediaTypes { get; set; }

        public List<string> ImageTypesToDownload { get; set; }

        public bool DownloadBigBoxCinematixGameThemeVideo { get; set; }

        public bool RemoveRoughDuplicates { get; set; }

        public int? MediaLimit { get; set; }

        /// <summary>The Bezel Project bezels fetched for the games made (as the wizard's bezel page chose).</summary>
        public bool DownloadSystemBezels { get; set; }

        public bool DownloadThemeBezels { get; set; }

        public bool PreferThemeBezels { get; set; }

        public ConcurrentBag<Game> Games { get; } = new ConcurrentBag<Game>();

        public ConcurrentBag<string> Errors { get; } = new ConcurrentBag<string>();

        public bool Cancelled { get; set; }

        public int AdditionalAppsCreated { get; set; }

        public int RecordsUpdated { get; set; }
    }
}
