namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;


    /// <summary>An import of the games of an EA account.</summary>
    public class EaImportTask : ImportTask
    {
        public EaImportTask(bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes, IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool prioritizeOriginMetadata, bool removeRoughDuplicates, int? mediaLimit)
            : base(ImportCopyMode.None, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
            PrioritizeOriginMetadata = prioritizeOriginMetadata;
        }

        public bool PrioritizeOriginMetadata { get; set; }
    }

    /// <summary>One EA game.</summary>
    public class EaImportOperation : ImportOperation
    {
        public EaImportOperation(EaGame game, string name)
            : base(name, null)
        {
            Game = game;
        }

        public EaGame Game { get; set; }
    }
}
