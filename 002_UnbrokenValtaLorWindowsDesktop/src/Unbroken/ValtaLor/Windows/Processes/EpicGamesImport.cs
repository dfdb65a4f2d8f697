namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;


    /// <summary>An import of the games of an Epic Games account.</summary>
    public class EpicGamesImportTask : ImportTask
    {
        public EpicGamesImportTask(bool importDuplicates, bool searchLocalDb, bool searchForManuals, IEnumerable<string> emuMovieTypes, IEnumerable<string> imageTypes, bool cinematicVideos, bool prioritizeEpicGamesMetadata, IEnumerable<EpicGame> games, bool removeRoughMatches, int? limit)
            : base(ImportCopyMode.None, importDuplicates, searchLocalDb, searchForManuals, emuMovieTypes, imageTypes, cinematicVideos, removeRoughMatches, limit)
        {
            PrioritizeEpicMetadata = prioritizeEpicGamesMetadata;
            GamesLibrary = new Dictionary<string, EpicGame>(StringComparer.OrdinalIgnoreCase);
            foreach (var game in games ?? Enumerable.Empty<EpicGame>())
            {
                if (!string.IsNullOrEmpty(game?.GameId))
                    GamesLibrary[game.GameId] = game;
            }
        }

        public bool PrioritizeEpicMetadata { get; set; }

        /// <summary>The account's games by their Epic id.</summary>
        public Dictionary<string, EpicGame> GamesLibrary { get; }
    }

    /// <summary>One Epic game.</summary>
    public class EpicGamesImportOperation : ImportOperation
    {
        public EpicGamesImportOperation(string epicGameId, string name)
            : base(name, epicGameId)
        {
            EpicGameId = epicGameId;
        }

        public string EpicGameId { get; set; }
    }
}
