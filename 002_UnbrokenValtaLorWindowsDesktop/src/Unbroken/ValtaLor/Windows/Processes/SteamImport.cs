namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>An import of the games of a Steam account.</summary>
    public class SteamImportTask : ImportTask
    {
        public SteamImportTask(bool duplicates, bool searchLocalDb, IEnumerable<string> imageTypesToDownload, bool downloadSteamTrailerVideo, bool downloadBigBoxCinematixGameThemeVideo, bool prioritizeSteamMetadata, bool removeRoughDuplicates, int? mediaLimit)
            : base(ImportCopyMode.None, duplicates, searchLocalDb, false, null, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
            DownloadSteamTrailerVideo = downloadSteamTrailerVideo;
            PrioritizeSteamMetadata = prioritizeSteamMetadata;
        }

        public bool DownloadSteamTrailerVideo { get; set; }

        public bool PrioritizeSteamMetadata { get; set; }
    }

    /// <summary>One Steam game, with the play data Steam keeps.</summary>
    public class SteamImportOperation : ImportOperation
    {
        public SteamImportOperation(int id, string name, bool hasAchievements, int playTime, DateTime? lastPlayed)
            : base(name, "steam://rungameid/" + id)
        {
            Id = id;
            HasAchievements = hasAchievements;
            PlayTime = playTime;
            LastPlayed = lastPlayed;
        }

        public int Id { get; set; }

        public bool HasAchievements { get; set; }

        public int PlayTime { get; set; }

        public DateTime? LastPlayed { get; set; }
    }
}
