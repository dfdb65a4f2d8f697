namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;


    /// <summary>An import of the games of an Amazon Games account.</summary>
    public class AmazonImportTask : ImportTask
    {
        public AmazonImportTask(bool duplicates, bool searchLocalDb, IEnumerable<string> emuMoviesMediaTypes, IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool removeRoughDuplicates, int? mediaLimit)
            : base(ImportCopyMode.None, duplicates, searchLocalDb, false, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
        }
    }

    /// <summary>One Amazon game.</summary>
    public class AmazonImportOperation : ImportOperation
    {
        public AmazonImportOperation(AmazonGame game, string name)
            : base(name, null)
        {
            Game = game;
        }

        public AmazonGame Game { get; set; }
    }
}
