namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Integrations.Uplay.Models;


    /// <summary>An import of the games of a Ubisoft Connect account.</summary>
    public class UplayImportTask : ImportTask
    {
        public UplayImportTask(bool duplicates, bool searchLocalDb, bool findManual, IEnumerable<string> emuMoviesMediaTypes, IEnumerable<string> imageTypesToDownload, bool downloadBigBoxCinematixGameThemeVideo, IReadOnlyList<UplayGame> games, bool removeRoughDuplicates, int? mediaLimit)
            : base(ImportCopyMode.None, duplicates, searchLocalDb, findManual, emuMoviesMediaTypes, imageTypesToDownload, downloadBigBoxCinematixGameThemeVideo, removeRoughDuplicates, mediaLimit)
        {
            GamesLibrary = new Dictionary<string, UplayGame>(StringComparer.OrdinalIgnoreCase);
            foreach (var game in games ?? (IReadOnlyList<UplayGame>)new UplayGame[0])
            {
                if (!string.IsNullOrEmpty(game?.UplayId))
                    GamesLibrary[game.UplayId] = game;
            }
        }

        /// <summary>The account's games by their Ubisoft id.</summary>
        public Dictionary<string, UplayGame> GamesLibrary { get; }
    }

    /// <summary>One Ubisoft game.</summary>
    public class UplayImportOperation : ImportOperation
    {
        public UplayImportOperation(string uplayGameId, string name, bool isInstalled)
            : base(name, uplayGameId)
        {
            UplayGameId = uplayGameId;
            IsInstalled = isInstalled;
        }

        public string UplayGameId { get; set; }

        public bool IsInstalled { get; set; }
    }
}
