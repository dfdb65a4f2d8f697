namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Integrations.Origin.Model;


    /// <summary>An import of the games of an Origin account.</summary>
    public class OriginImportTask : ImportTask
    {
        public OriginImportTask(bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes, IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool prioritizeOriginMetadata, bool removeRoughDuplicates, int? mediaLimit)
            : base(ImportCopyMode.None, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
            PrioritizeOriginMetadata = prioritizeOriginMetadata;
        }

        public bool PrioritizeOriginMetadata { get; set; }
    }

    /// <summary>One Origin game.</summary>
    public class OriginImportOperation : ImportOperation
    {
        public OriginImportOperation(OriginGame game, string name)
            : base(name, null)
        {
            Game = game;
        }

        public OriginGame Game { get; set; }
    }
}
