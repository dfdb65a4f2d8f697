namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>An import of the games of an Xbox account.</summary>
    public class XboxImportTask : ImportTask
    {
        public XboxImportTask(bool duplicates, bool searchLocalDb, IEnumerable<string> emuMoviesMediaTypes, IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, bool removeRoughDuplicates, int? mediaLimit)
            : base(ImportCopyMode.None, duplicates, searchLocalDb, false, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
        }
    }

    /// <summary>One Xbox game.</summary>
    public class XboxImportOperation : ImportOperation
    {
        public XboxImportOperation(string xboxGameId, string name, bool isInstalled)
            : base(name, xboxGameId)
        {
            XboxGameId = xboxGameId;
            IsInstalled = isInstalled;
        }

        public string XboxGameId { get; set; }

        public bool IsInstalled { get; set; }
    }
}
