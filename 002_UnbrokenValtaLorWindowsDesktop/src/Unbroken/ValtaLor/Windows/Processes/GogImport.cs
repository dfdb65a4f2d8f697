namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>An import of the games of a GOG account or GOG Galaxy install.</summary>
    public class GogImportTask : ImportTask
    {
        public GogImportTask(bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes, IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool prioritizeGogMetadata, bool removeRoughDuplicates, int? mediaLimit)
            : base(ImportCopyMode.None, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
            PrioritizeGogMetadata = prioritizeGogMetadata;
        }

        public bool PrioritizeGogMetadata { get; set; }
    }

    /// <summary>One GOG game, with where it is installed and the play data GOG keeps.</summary>
    public class GogImportOperation : ImportOperation
    {
        public GogImportOperation(string gogAppId, string name, string folderPath, bool hasAchievements, DateTime? lastPlayed, int playTime)
            : base(name, folderPath)
        {
            GogAppID = gogAppId;
            FolderPath = folderPath;
            HasAchievements = hasAchievements;
            LastPlayed = lastPlayed;
            PlayTime = playTime;
        }

        public string GogAppID { get; set; }

        public string FolderPath { get; set; }

        public bool HasAchievements { get; set; }

        public DateTime? LastPlayed { get; set; }

        public int PlayTime { get; set; }
    }
}
