namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    /// <summary>
    /// The local copy of the games database (Metadata/Metadata.xml under the program's folder, put there by the
    /// metadata download) and the searches the imports and the metadata download run on it. The file holds
    /// &lt;Platform&gt; (Name, Emulated, UseMameFiles), &lt;Game&gt; (DatabaseID, Name, Platform, Overview, ReleaseDate, ...)
    /// and &lt;GameAlternateName&gt; (DatabaseID, AlternateName, Region) elements. Without the file every search finds nothing.
    /// </summary>
    public static partial class LocalDb
    {
        private static readonly object Sync = new object();
        private static List<LocalDbSearchResultGame> _games;
        private static Dictionary<int, LocalDbSearchResultGame> _gamesById;
        private static List<LocalDbPlatform> _platforms;
        private static string _metadataFolder;

        /// <summary>The folder of the database files.</summary>
        internal static string MetadataFolder
        {
            get => _metadataFolder ?? Path.Combine(NamingHelper.RootFolder, "Metadata");
            set
            {
                _metadataFolder = value;
                ForcePopulate();
            }
        }

        internal static string DatabasePath => Path.Combine(MetadataFolder, "Metadata.xml");

        /// <summary>Reads the database file again (after a download).</summary>
        public static void ForcePopulate()
        {
            lock (Sync)
            {
                _games = null;
                _mameFiles = null;
                _gameControllers = null;
                Populate();
            }
        }

        public static LocalDbSearchResultGame GetGameById(int id)
        {
            Populate();
            return _gamesById.TryGetValue(id, out var game) ? game : null;
        }

        public static List<LocalDbPlatform> GetPlatforms()
        {
            Populate();
            return _platforms.ToList();
        }

        public static LocalDbPlatform GetPlatform(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;

            Populate();
            var comparable = GetComparableTitle(name);
            return _platforms.FirstOrDefault(p => p.Name.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? _platforms.FirstOrDefault(p => GetComparableTitle(p.Name) == comparable);
        }

        /// <summary>The database's name of the platform; the name given when the database has no such platform (or null when <paramref name="keepUnknown"/> is false).</summary>
        public static string GetValidPlatformName(string name, bool keepUnknown = true) =>
            GetPlatform(name)?.Name ?? (keepUnknown ? name : null);

        /// <summary>
        /// Games of the platform (any platform when null) whose title or alternate title matches the title, or the
        /// title read from the file name: exact matches (ignoring case, punctuation and a leading "The") first, then,
        /// when <paramref name="includePartialMatches"/>, titles that contain the searched one. Adds to <paramref name="results"/> when given.
        /// </summary>
        public static List<SearchResult> Search(string title, string applicationPath, string platform, List<SearchResult> results = null,
            bool includePartialMatches = true, bool useFileName = true)
        {
            results ??= new List<SearchResult>();
            Populate();

            var terms = new List<string>();
            if (!string.IsNullOrWhiteSpace(title))
                terms.Add(GetComparableTitle(title));
            if (useFileName && !string.IsNullOrWhiteSpace(applicationPath))
                terms.Add(GetComparableTitle(GetTitleFromFileName(applicationPath)));
            terms = terms.Where(t => t.Length > 0).Distinct().ToList();
            if (terms.Count == 0)
                return results;

            var platformName = string.IsNullOrWhiteSpace(platform) ? null : GetValidPlatformName(platform);
            var candidates = _games.Where(g => platformName == null || string.Equals(g.Platform, platformName, StringComparison.OrdinalIgnoreCase)).ToList();
            var found = new HashSet<int>(results.OfType<LocalDbSearchResult>().Select(r => r.Game.ValtaLorDbId));

            void Add(LocalDbSearchResultGame game)
            {
                if (found.Add(game.ValtaLorDbId))
                    results.Add(new LocalDbSearchResult { Title = game.Title, Platform = game.Platform, Game = game });
            }

            foreach (var game in candidates.Where(g => GetComparableTitles(g).Any(terms.Contains)))
                Add(game);

            if (includePartialMatches)
            {
                foreach (var game in candidates.Where(g => GetComparableTitles(g).Any(t => terms.Any(s => t.Contains(s) || s.Contains(t)))))
                    Add(game);
            }

            return results;
        }

        /// <summary>The game that Steam sells under the app id, else the Windows game of that title.</summary>
        public static List<SearchResult> SearchBySteamAppId(int steamAppId, string title)
        {
            Populate();
            var game = _games.FirstOrDefault(g => g.SteamAppId == steamAppId);
            if (game != null)
                return new List<SearchResult> { new LocalDbSearchResult { Title = game.Title, Platform = game.Platform, Game = game } };

            return Search(title, null, "Windows", null, false, false);
        }

        private static IEnumerable<string> GetComparableTitles(LocalDbSearchResultGame game) =>
            new[] { game.Title }.Concat(game.AlternateTitles.Select(a => a.Title)).Where(t => !string.IsNullOrEmpty(t)).Select(GetComparableTitle);

        /// <summary>The title without case, accents, punctuation, a leading "The" and bracketed notes, for comparing.</summary>
        internal static string GetComparableTitle(string title)
        {
            if (string.IsNullOrEmpty(title))
                return string.Empty;

            var text = Regex.Replace(title, @"[\(\[].*?[\)\]]", " ").Replace("&", " and ").Normalize(NormalizationForm.FormD).ToLowerInvariant();
            var builder = new StringBuilder();
            foreach (var c in text)
            {
                if (char.IsLetterOrDigit(c))
                    builder.Append(c);
                else if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    builder.Append(' ');
            }

            var words = builder.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count > 1 && words[0] == "the")
                words.RemoveAt(0);

            return string.Concat(words);
        }

        private static string GetTitleFromFileName(string path) =>
            Regex.Replace(Path.GetFileNameWithoutExtension(path.TrimEnd('\\', '/')) ?? string.Empty, @"[\(\[].*?[\)\]]", string.Empty).Replace('_', ' ').Trim();

        private static void Populate()
        {
            lock (Sync)
            {
                if (_games != null)
                    return;

                var games = new List<LocalDbSearchResultGame>();
                var platforms = new List<LocalDbPlatform>();
                if (File.Exists(DatabasePath))
                {
                    var root = XDocument.Load(DatabasePath).Root;
                    foreach (var element in root.Elements("Platform"))
                    {
                        platforms.Add(new LocalDbPlatform
                        {
                            Name = (string)element.Element("Name"),
                            IsEmulated = ReadBool(element, "Emulated"),
                            UseMameFiles = ReadBool(element, "UseMameFiles"),
                            ReleaseDate = DateTime.TryParse((string)element.Element("ReleaseDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var released) ? released : (DateTime?)null,
                            Developer = (string)element.Element("Developer"),
                            Manufacturer = (string)element.Element("Manufacturer"),
                            Cpu = (string)element.Element("Cpu"),
                            Memory = (string)element.Element("Memory"),
                            Graphics = (string)element.Element("Graphics"),
                            Sound = (string)element.Element("Sound"),
                            Display = (string)element.Element("Display"),
                            Media = (string)element.Element("Media"),
                            MaxControllers = (string)element.Element("MaxControllers")
                        });
                    }

                    foreach (var element in root.Elements("Game"))
                    {
                        if (!int.TryParse((string)element.Element("DatabaseID"), out var id))
                            continue;

                        games.Add(new LocalDbSearchResultGame
                        {
                            ValtaLorDbId = id,
                            Title = (string)element.Element("Name"),
                            Platform = (string)element.Element("Platform"),
                            Overview = (string)element.Element("Overview"),
                            ReleaseDate = DateTime.TryParse((string)element.Element("ReleaseDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date) ? date : (DateTime?)null,
                            ReleaseType = (string)element.Element("ReleaseType"),
                            Developer = (string)element.Element("Developer"),
                            Publisher = (string)element.Element("Publisher"),
                            Genres = ((string)element.Element("Genres") ?? string.Empty).Split(';').Select(g => g.Trim()).Where(g => g.Length > 0).ToList(),
                            Players = (string)element.Element("MaxPlayers"),
                            Cooperative = ReadBool(element, "Cooperative"),
                            Region = (string)element.Element("Region"),
                            CommunityRating = float.TryParse((string)element.Element("CommunityRating"), NumberStyles.Float, CultureInfo.InvariantCulture, out var rating) ? rating : 0f,
                            CommunityRatingCount = ReadInt(element, "CommunityRatingCount") ?? 0,
                            Esrb = (string)element.Element("ESRB"),
                            VideoUrl = (string)element.Element("VideoURL"),
                            WikipediaUrl = (string)element.Element("WikipediaURL"),
                            WikipediaId = (string)element.Element("WikipediaId"),
                            SteamAppId = ReadInt(element, "SteamAppId"),
                            StartupFile = (string)element.Element("StartupFile")
                        });
                    }

                    var byId = games.GroupBy(g => g.ValtaLorDbId).ToDictionary(g => g.Key, g => g.First());
                    foreach (var element in root.Elements("GameAlternateName"))
                    {
                        if (int.TryParse((string)element.Element("DatabaseID"), out var id) && byId.TryGetValue(id, out var game))
                            game.AlternateTitles.Add(new LocalDbSearchResultGameAlternateTitle { Title = (string)element.Element("AlternateName"), Region = (string)element.Element("Region") });
                    }
                }

                _platforms = platforms.Where(p => !string.IsNullOrWhiteSpace(p.Name)).ToList();
                _gamesById = games.GroupBy(g => g.ValtaLorDbId).ToDictionary(g => g.Key, g => g.First());
                _games = games;
            }
        }

        private static bool ReadBool(XElement element, string name) =>
            bool.TryParse((string)element.Element(name), out var value) && value;

        private static int? ReadInt(XElement element, string name) =>
            int.TryParse((string)element.Element(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (int?)null;
    }
}
