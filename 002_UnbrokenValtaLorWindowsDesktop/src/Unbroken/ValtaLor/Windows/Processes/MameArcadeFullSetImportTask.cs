namespace Unbroken.ValtaLor.Windows.Processes
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// An import of a MAME full set: the sets chosen from the MAME list, where their files are, the platform and
    /// emulator they go to, the media to fetch; and what the import did.
    /// </summary>
    public class MameArcadeFullSetImportTask
    {
        public List<MameFileResult> MameFiles { get; set; } = new List<MameFileResult>();

        public string RomFolderPath { get; set; }

        public string Platform { get; set; }

        public string EmulatorId { get; set; }

        public bool SearchLocalDb { get; set; }

        public List<string> EmuMoviesMediaTypes { get; set; } = new List<string>();

        public List<string> ImageTypesToDownload { get; set; } = new List<string>();

        public bool RemoveRoughDuplicates { get; set; }

        public int? MediaLimit { get; set; }

        public bool DownloadSystemBezels { get; set; }

        public bool DownloadThemeBezels { get; set; }

        public bool PreferThemeBezels { get; set; }

        public bool Cancelled { get; set; }

        public ConcurrentBag<Game> Games { get; } = new ConcurrentBag<Game>();

        public ConcurrentBag<string> Errors { get; } = new ConcurrentBag<string>();
    }
}
