namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    // The MS-DOS searches of the local games database: a game found from its folder or its startup file.
    public static partial class LocalDb
    {
        private const string DosPlatform = "MS-DOS";

        /// <summary>
        /// The MS-DOS game whose title matches the first of the possible titles that matches (the folders above the
        /// startup file, outermost first); <see cref="LocalDbDosSearchResult.MatchingTitleIndex"/> tells which (1-based).
        /// A game whose startup file is the given file wins over one that only has the title. Null when none matches.
        /// </summary>
        public static LocalDbDosSearchResult FindDosGameByStartupFileNameAndPossibleTitles(string startupFilePath, params string[] possibleTitles)
        {
            var fileName = Path.GetFileName(startupFilePath ?? string.Empty);
            LocalDbDosSearchResult byTitle = null;
            for (var i = 0; i < (possibleTitles?.Length ?? 0); i++)
            {
                var games = FindDosGames(possibleTitles[i]);
                if (games.Count == 0)
                    continue;

                var byFile = games.FirstOrDefault(g => string.Equals(g.StartupFile, fileName, StringComparison.OrdinalIgnoreCase));
                if (byFile != null)
                    return new LocalDbDosSearchResult { Game = byFile, MatchingTitleIndex = i + 1, FilePath = startupFilePath };

                byTitle ??= new LocalDbDosSearchResult { Game = games[0], MatchingTitleIndex = i + 1, FilePath = startupFilePath };
            }

            return byTitle;
        }

        /// <summary>
        /// The MS-DOS game named like the folder, with the path of its startup file in the folder when the database
        /// knows the file name and the folder holds it. Null when none matches.
        /// </summary>
        public static LocalDbDosSearchResult FindDosGameByFolderPath(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
                return null;

            var game = FindDosGames(Path.GetFileName(folder.TrimEnd('\\', '/'))).FirstOrDefault();
            if (game == null)
                return null;

            string filePath = null;
            if (!string.IsNullOrWhiteSpace(game.StartupFile) && Directory.Exists(folder))
                filePath = Directory.EnumerateFiles(folder, game.StartupFile, SearchOption.AllDirectories).FirstOrDefault();

            return new LocalDbDosSearchResult { Game = game, MatchingTitleIndex = 1, FilePath = filePath };
        }

        private static List<LocalDbSearchResultGame> FindDosGames(string title)
        {
            if (string.IsNullOrWhiteSpace(title))
                return new List<LocalDbSearchResultGame>();

            return Search(title, null, DosPlatform, null, false, false)
                .OfType<LocalDbSearchResult>()
                .Select(r => r.Game)
                .ToList();
        }
    }

    /// <summary>An MS-DOS game of the local database found for a folder or a startup file.</summary>
    public class LocalDbDosSearchResult
    {
        public LocalDbSearchResultGame Game { get; set; }

        /// <summary>Which of the possible titles matched (1-based).</summary>
        public int MatchingTitleIndex { get; set; }

        /// <summary>The startup file of the game, when known.</summary>
        public string FilePath { get; set; }
    }
}
