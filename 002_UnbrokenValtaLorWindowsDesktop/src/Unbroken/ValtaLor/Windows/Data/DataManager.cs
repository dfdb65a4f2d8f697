namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;
    using Unbroken.ValtaLor.Data;

    /// <summary>The files of the library that can be written on their own.</summary>
    public enum DataFile
    {
        All,
        Settings,
        Platforms,
        Games,
        Playlists,
        Emulators,
    }

    /// <summary>
    /// The user's library and settings, held in concurrent dictionaries and kept as plain XML files under Data/:
    /// Settings.xml, BigBoxSettings.xml, Platforms.xml (platforms, categories, sidebar tree, controllers, image type
    /// choices, ignored games, startup applications), Platforms/&lt;platform&gt;.xml (that platform's games),
    /// Playlists/&lt;playlist&gt;.xml and Emulators.xml. Missing files mean an empty library with default settings.
    /// </summary>
    public class DataManager : DataManagerBase
    {
        private readonly object m_SaveLock = new object();
        private DateTime m_LoadedAt;

        public DataManager()
            : this(NamingHelper.RootFolder)
        {
        }

        public DataManager(string rootFolder)
        {
            DataFolder = Path.Combine(rootFolder, "Data");
            IsNewLibrary = !File.Exists(Path.Combine(DataFolder, "Settings.xml"));
            Load();
        }

        /// <summary>Raised after the library was saved with broadcasting, with what was changed ("media", "filters", ...).</summary>
        public event EventHandler<string> Modified;

        /// <summary>Set when emulators changed and Data/Emulators.xml must be written.</summary>
        public static bool EmulatorsChanged { get; set; }

        /// <summary>Set when the sidebar tree changed and Data/Platforms.xml must be written.</summary>
        public static bool ParentsChanged { get; set; }

        public string DataFolder { get; }

        /// <summary>Whether the Data folder had no settings yet when this library was first loaded (a new install).</summary>
        public bool IsNewLibrary { get; }

        public Settings Settings { get; private set; } = new Settings();

        public ConcurrentDictionary<string, Playlist> Playlists { get; } = new ConcurrentDictionary<string, Playlist>();

        public ConcurrentDictionary<string, Emulator> Emulators { get; } = new ConcurrentDictionary<string, Emulator>();

        public ConcurrentDictionary<string, PlatformCategory> PlatformCategories { get; } = new ConcurrentDictionary<string, PlatformCategory>(StringComparer.OrdinalIgnoreCase);

        public ConcurrentDictionary<string, Parent> Parents { get; } = new ConcurrentDictionary<string, Parent>();

        public ConcurrentDictionary<string, GameController> GameControllers { get; } = new ConcurrentDictionary<string, GameController>();

        public ConcurrentDictionary<string, ImageTypeSettings> ImageTypeSettings { get; } = new ConcurrentDictionary<string, ImageTypeSettings>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Games the user removed and does not want imported again (application paths and store ids).</summary>
        public ConcurrentDictionary<string, string> IgnoredGameIds { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Programs started with the program, keyed by (path, command line).</summary>
        public ConcurrentDictionary<KeyValuePair<string, string>, StartupAppSettings> StartupAppSettings { get; } = new ConcurrentDictionary<KeyValuePair<string, string>, StartupAppSettings>();

        private BigBoxSettings BigBoxSettings { get; set; } = new BigBoxSettings();

        private string PlatformsFolder => Path.Combine(DataFolder, "Platforms");

        private string PlaylistsFolder => Path.Combine(DataFolder, "Playlists");

        #region Loading and saving

        /// <summary>Reads the library and settings from the Data folder.</summary>
        public void Load()
        {
            lock (m_SaveLock)
            {
                m_LoadedAt = DateTime.UtcNow;
                Settings = Read<Settings>(Path.Combine(DataFolder, "Settings.xml")) ?? new Settings();
                BigBoxSettings = Read<BigBoxSettings>(Path.Combine(DataFolder, "BigBoxSettings.xml")) ?? new BigBoxSettings();

                var library = Read<PlatformsFile>(Path.Combine(DataFolder, "Platforms.xml")) ?? new PlatformsFile();
                Fill(Platforms, library.Platforms.Cast<PlatformBase>(), p => p.Name);
                Fill(PlatformCategories, library.PlatformCategories, c => c.Name);
                Fill(Parents, library.Parents, p => p.Id);
                Fill(GameControllers, library.GameControllers, c => c.Id);
                Fill(ImageTypeSettings, library.ImageTypeSettings, s => s.ImageType);
                IgnoredGameIds.Clear();
                foreach (var id in library.IgnoredGameIds)
                {
                    IgnoredGameIds.TryAdd(id, null);
                }

                StartupAppSettings.Clear();
                foreach (var app in library.StartupApps)
                {
                    StartupAppSettings.TryAdd(new KeyValuePair<string, string>(app.ApplicationPath, app.CommandLine), app);
                }

                Fill(Emulators, Read<List<Emulator>>(Path.Combine(DataFolder, "Emulators.xml")) ?? new List<Emulator>(), e => e.Id);

                Games.Clear();
                foreach (var file in GetXmlFiles(PlatformsFolder))
                {
                    foreach (var game in Read<List<Game>>(file) ?? new List<Game>())
                    {
                        Games[game.Id] = game;
                    }
                }

                Playlists.Clear();
                foreach (var file in GetXmlFiles(PlaylistsFolder))
                {
                    var playlist = Read<Playlist>(file);
                    if (playlist != null)
                    {
                        Playlists[playlist.PlaylistId] = playlist;
                    }
                }

                PlatformsChanged = false;
                EmulatorsChanged = false;
                ParentsChanged = false;
                TakeChangedPlatforms();
            }
        }

        /// <summary>Loads the files again when another program (or instance) wrote them after this one loaded them.</summary>
        public void ReloadIfNeeded()
        {
            if (!Directory.Exists(DataFolder))
            {
                return;
            }

            var newest = Directory.GetFiles(DataFolder, "*.xml", SearchOption.AllDirectories)
                .Select(File.GetLastWriteTimeUtc)
                .DefaultIfEmpty(DateTime.MinValue)
                .Max();
            if (newest > m_LoadedAt)
            {
                Load();
            }
        }

        /// <summary>Runs a change to the library on a background thread, with the files read fresh before and written after.</summary>
        public Task BackgroundReloadSave(Action change) => Task.Run(() =>
        {
            lock (m_SaveLock)
            {
                ReloadIfNeeded();
                change?.Invoke();
                Save();
            }
        });

        /// <summary>Writes the whole library and the settings.</summary>
        public void Save(bool broadcast = true)
        {
            Save(DataFile.All);
            if (broadcast)
            {
                BroadcastModified("data");
            }
        }

        /// <summary>Writes one part of the library.</summary>
        public void Save(DataFile file)
        {
            lock (m_SaveLock)
            {
                Directory.CreateDirectory(DataFolder);
                if (file == DataFile.All || file == DataFile.Settings)
                {
                    Write(Path.Combine(DataFolder, "Settings.xml"), Settings);
                    Write(Path.Combine(DataFolder, "BigBoxSettings.xml"), BigBoxSettings);
                }

                if (file == DataFile.All || file == DataFile.Platforms)
                {
                    Write(Path.Combine(DataFolder, "Platforms.xml"), new PlatformsFile
                    {
                        Platforms = Platforms.Values.Select(ToPlatform).OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList(),
                        PlatformCategories = PlatformCategories.Values.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase).ToList(),
                        Parents = Parents.Values.ToList(),
                        GameControllers = GameControllers.Values.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase).ToList(),
                        ImageTypeSettings = ImageTypeSettings.Values.ToList(),
                        IgnoredGameIds = IgnoredGameIds.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase).ToList(),
                        StartupApps = StartupAppSettings.Values.ToList(),
                    });
                    PlatformsChanged = false;
                    ParentsChanged = false;
                }

                if (file == DataFile.All || file == DataFile.Platforms || file == DataFile.Games)
                {
                    SaveGames();
                }

                if (file == DataFile.All || file == DataFile.Playlists)
                {
                    SavePlaylists();
                }

                if (file == DataFile.All || file == DataFile.Emulators)
                {
                    Write(Path.Combine(DataFolder, "Emulators.xml"), Emulators.Values.OrderBy(e => e.Title, StringComparer.OrdinalIgnoreCase).ToList());
                    EmulatorsChanged = false;
                }

                m_LoadedAt = DateTime.UtcNow;
            }
        }

        /// <summary>Tells listeners (other views, BigBox) that a part of the data changed.</summary>
        public void BroadcastModified(string what)
        {
            Modified?.Invoke(this, what);
        }

        /// <summary>Writes games of a platform as a platform games file (Platforms/&lt;platform&gt;.xml) in a folder.</summary>
        public static void CreateCustomGamesXml(string platform, string folder, IEnumerable<GameBase> games)
        {
            Directory.CreateDirectory(folder);
            Write(Path.Combine(folder, NamingHelper.CoerceValidFileName(platform) + ".xml"), games.OfType<Game>().ToList());
        }

        public string GetPlaylistPath(Playlist playlist) =>
            Path.Combine(PlaylistsFolder, NamingHelper.CoerceValidFileName(playlist.Name ?? playlist.PlaylistId) + ".xml");

        private void SaveGames()
        {
            TakeChangedPlatforms();
            Directory.CreateDirectory(PlatformsFolder);
            var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var group in Games.Values.OfType<Game>().GroupBy(g => g.Platform ?? string.Empty, StringComparer.OrdinalIgnoreCase))
            {
                var path = Path.Combine(PlatformsFolder, NamingHelper.CoerceValidFileName(group.Key) + ".xml");
                Write(path, group.OrderBy(g => g.Title, StringComparer.CurrentCultureIgnoreCase).ToList());
                written.Add(path);
            }

            foreach (var stale in GetXmlFiles(PlatformsFolder).Where(f => !written.Contains(f)))
            {
                File.Delete(stale);
            }
        }

        private void SavePlaylists()
        {
            Directory.CreateDirectory(PlaylistsFolder);
            var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var playlist in Playlists.Values)
            {
                var path = GetPlaylistPath(playlist);
                Write(path, playlist);
                written.Add(path);
            }

            foreach (var stale in GetXmlFiles(PlaylistsFolder).Where(f => !written.Contains(f)))
            {
                File.Delete(stale);
            }
        }

        private static Platform ToPlatform(PlatformBase platform) =>
            platform as Platform ?? new Platform(platform.Name)
            {
                ScrapeAs = platform.ScrapeAs,
                Category = platform.Category,
                Folder = platform.Folder,
                VideoPath = platform.VideoPath,
                ImageType = platform.ImageType,
                SortTitle = platform.SortTitle,
                Notes = platform.Notes,
                IsEmulated = platform.IsEmulated,
            };

        private static IEnumerable<string> GetXmlFiles(string folder) =>
            Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0];

        private static void Fill<T>(ConcurrentDictionary<string, T> target, IEnumerable<T> items, Func<T, string> key)
        {
            target.Clear();
            foreach (var item in items)
            {
                if (key(item) != null)
                {
                    target[key(item)] = item;
                }
            }
        }

        private static T Read<T>(string path)
            where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private static void Write<T>(string path, T value)
        {
            // Written to a temporary file first so that a failure never leaves half a file.
            var temp = path + ".tmp";
            using (var writer = XmlWriter.Create(temp, new XmlWriterSettings { Indent = true }))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            File.Move(temp, path);
        }

        #endregion

        #region Games

        public List<Game> GetAllGames() => Games.Values.OfType<Game>().ToList();

        public bool ContainsSteamAppId(long steamAppId) => ContainsSteamAppId(steamAppId.ToString());

        public bool ContainsSteamAppId(string steamAppId) => FindGame(g => g.HasSteamAppId(out var id, true) && id == steamAppId) != null;

        public bool ContainsEpicGameId(string epicGameId) => FindGame(g => g.HasEpicGamesId(out var id, true) && string.Equals(id, epicGameId, StringComparison.OrdinalIgnoreCase)) != null;

        public bool ContainsAmazonGameId(string amazonGameId) => FindGame(g => { string id = null; return g.HasAmazonGamesId(ref id, true) && string.Equals(id, amazonGameId, StringComparison.OrdinalIgnoreCase); }) != null;

        public bool ContainsUplayGameId(string uplayGameId) => FindGame(g => g.HasUplayGameId(out var id, true) && id == uplayGameId) != null;

        public bool ContainsUplayGameId(long uplayGameId) => ContainsUplayGameId(uplayGameId.ToString());

        public bool ContainsXboxGameId(string xboxGameId) => FindGame(g => g.HasStoreId(GameBase.XboxPrefix, out var id, true) && string.Equals(id, xboxGameId, StringComparison.OrdinalIgnoreCase)) != null;

        public bool ContainsOriginId(string originId) =>
            FindGame(g => string.Equals(g.OriginAppId, originId, StringComparison.OrdinalIgnoreCase)
                          || g.AdditionalApplications?.Any(a => string.Equals(a.OriginAppId, originId, StringComparison.OrdinalIgnoreCase)) == true) != null;

        public bool ContainsGogAppId(string gogAppId, bool includeAdditionalApplications)
        {
            GameBase game = null;
            return ContainsGogAppId(gogAppId, ref game, includeAdditionalApplications);
        }

        public bool ContainsGogAppId(long gogAppId, bool includeAdditionalApplications) => ContainsGogAppId(gogAppId.ToString(), includeAdditionalApplications);

        public bool ContainsGogAppId(long gogAppId, ref GameBase game) => ContainsGogAppId(gogAppId.ToString(), ref game);

        public bool ContainsGogAppId(string gogAppId, ref GameBase game, bool includeAdditionalApplications = true)
        {
            game = FindGame(g => g.HasGogAppId(out var id, includeAdditionalApplications) && id == gogAppId);
            return game != null;
        }

        public bool ContainsAnySteamAppId() => FindGame(g => g.HasSteamAppId(out _, true)) != null;

        public bool ContainsAnyEpicGameId() => FindGame(g => g.HasEpicGamesId(out _, true)) != null;

        public bool ContainsAnyAmazonGameId() => FindGame(g => { string id = null; return g.HasAmazonGamesId(ref id, true); }) != null;

        public bool ContainsAnyGogAppId() => FindGame(g => g.HasGogAppId(out _, true)) != null;

        public bool ContainsAnyUplayGameId() => FindGame(g => g.HasUplayGameId(out _, true)) != null;

        public bool ContainsAnyOriginId() => FindGame(g => g.HasOriginAppId(true)) != null;

        public bool ContainsGameApplicationPath(string applicationPath)
        {
            GameBase game = null;
            return ContainsGameApplicationPath(applicationPath, ref game);
        }

        /// <summary>Whether a game (or an additional application) has this application path, compared as full paths.</summary>
        public bool ContainsGameApplicationPath(string applicationPath, ref GameBase game)
        {
            if (string.IsNullOrWhiteSpace(applicationPath))
            {
                return false;
            }

            var full = FileHelper.GetFullPath(applicationPath);
            game = FindGame(g => SamePath(g.ApplicationPath, full) || g.AdditionalApplications?.Any(a => SamePath(a.ApplicationPath, full)) == true);
            return game != null;
        }

        public bool ContainsGameTitleAndPlatform(string title, string platform)
        {
            GameBase game = null;
            return ContainsGameTitleAndPlatform(title, platform, ref game);
        }

        /// <summary>Whether a game of the platform has this title, compared without punctuation, articles and case.</summary>
        public bool ContainsGameTitleAndPlatform(string title, string platform, ref GameBase game)
        {
            var compared = NamingHelper.GetTitleForComparing(title);
            game = FindGame(g => string.Equals(g.Platform, platform, StringComparison.OrdinalIgnoreCase)
                                 && NamingHelper.GetTitleForComparing(g.Title) == compared);
            return game != null;
        }

        private GameBase FindGame(Func<GameBase, bool> match) => Games.Values.FirstOrDefault(match);

        private static bool SamePath(string path, string fullPath) =>
            !string.IsNullOrWhiteSpace(path) && string.Equals(FileHelper.GetFullPath(path), fullPath, StringComparison.OrdinalIgnoreCase);

        /// <summary>The names of all custom fields used by games, sorted.</summary>
        public string[] GetAllCustomFieldNames() =>
            Games.Values.SelectMany(g => g.CustomFields ?? new List<CustomField>())
                .Select(f => f.Name?.Trim())
                .Where(n => !string.IsNullOrEmpty(n))
                .Distinct(StringComparer.CurrentCultureIgnoreCase)
                .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();

        /// <summary>The values used for one custom field, among the games chosen by the flags.</summary>
        public IEnumerable<string> GetAllCustomFieldValues(string fieldName, bool includeHidden, bool includeBroken, bool favoritesOnly, bool completedOnly, bool installedOnly, bool portableOnly, bool splitValues) =>
            SelectGames(includeHidden, includeBroken, favoritesOnly, completedOnly, installedOnly, portableOnly)
                .SelectMany(g => g.CustomFields ?? new List<CustomField>())
                .Where(f => string.Equals(f.Name, fieldName, StringComparison.CurrentCultureIgnoreCase))
                .SelectMany(f => splitValues ? (f.Value ?? string.Empty).Split(';') : new[] { f.Value ?? string.Empty })
                .Select(v => v.Trim())
                .Where(v => v.Length > 0)
                .Distinct(StringComparer.CurrentCultureIgnoreCase)
                .OrderBy(v => v, StringComparer.CurrentCultureIgnoreCase);

        /// <summary>The regions used by games (and their alternate names when asked), among the games chosen by the flags.</summary>
        public IEnumerable<string> GetAllRegions(bool includeHidden, bool includeBroken, bool includeAlternateNames, bool favoritesOnly, bool completedOnly, bool installedOnly, bool portableOnly, bool includeAdditionalApplications, string platform = null) =>
            SelectGames(includeHidden, includeBroken, favoritesOnly, completedOnly, installedOnly, portableOnly)
                .Where(g => platform == null || string.Equals(g.Platform, platform, StringComparison.OrdinalIgnoreCase))
                .SelectMany(g => new[] { g.Region }
                    .Concat(includeAlternateNames ? g.AlternateNames?.Select(a => a.Region) ?? Enumerable.Empty<string>() : Enumerable.Empty<string>())
                    .Concat(includeAdditionalApplications ? g.AdditionalApplications?.Select(a => a.Region) ?? Enumerable.Empty<string>() : Enumerable.Empty<string>()))
                .Where(r => !string.IsNullOrWhiteSpace(r))
                .Select(r => r.Trim())
                .Distinct(StringComparer.CurrentCultureIgnoreCase);

        private IEnumerable<GameBase> SelectGames(bool includeHidden, bool includeBroken, bool favoritesOnly, bool completedOnly, bool installedOnly, bool portableOnly) =>
            Games.Values.Where(g => (includeHidden || !g.Hide) && (includeBroken || !g.Broken)
                                    && (!favoritesOnly || g.Favorite) && (!completedOnly || g.Completed)
                                    && (!installedOnly || g.Installed == true) && (!portableOnly || g.Portable));

        /// <summary>
        /// Whether a sidebar filter leaves a game out. A filter starting with ``` must equal the value (case ignored);
        /// any other filter must be found in it. An empty filter leaves nothing out.
        /// </summary>
        public static bool FilteredOutCheckStandardValue(string value, string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return false;
            }

            if (filter.StartsWith("```", StringComparison.Ordinal))
            {
                return !string.Equals((value ?? string.Empty).Trim(), filter.Substring(3).Trim(), StringComparison.CurrentCultureIgnoreCase);
            }

            return string.IsNullOrEmpty(value) || value.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) < 0;
        }

        /// <summary>Whether a sidebar filter leaves out a game with several values (genres, developers, ...): none matches.</summary>
        public static bool FilteredOutCheckMultiValue(IEnumerable<string> values, string filter) =>
            !string.IsNullOrEmpty(filter) && (values ?? Enumerable.Empty<string>()).All(v => FilteredOutCheckStandardValue(v, filter));

        /// <summary>Forgets the RetroAchievements progress of every game (when no RetroAchievements account is set any more).</summary>
        public void ResetRetroAchievementsProgress()
        {
            foreach (var game in Games.Values.Where(g => g.RetroAchievementsHardcoreProgress != null || g.RetroAchievementsSoftcoreProgress != null))
            {
                game.RetroAchievementsHardcoreProgress = null;
                game.RetroAchievementsSoftcoreProgress = null;
                MarkGamePlatformChanged(game);
            }

            Save(DataFile.Games);
        }

        /// <summary>
        /// Sends the play statistics of the games known to the games database (and the removed games, and the favourites,
        /// when asked) to the user's cloud account, when cloud sync is on and the account's token is valid; true when sent.
        /// </summary>
        public bool SyncCloudData(bool syncRemoves = false, bool syncFavorites = false)
        {
            var token = Settings.CloudAuthenticationToken;
            if (!Settings.EnableGameCloudSync || string.IsNullOrWhiteSpace(token) || !Unbroken.ValtaLor.Cloud.GamesDatabase.ValidateToken(token))
            {
                return false;
            }

            var games = Games.Values.Where(g => g.ValtaLorDbId.HasValue).ToList();
            var removed = syncRemoves ? IgnoredGameIds.Keys.ToList() : null;
            return Unbroken.ValtaLor.Cloud.GameCloudSync.SendGames(token, Settings.Id.ToString(), games, removed, syncFavorites);
        }

        #endregion

        #region Platforms, categories and playlists

        public Platform GetPlatform(string name) => name != null && Platforms.TryGetValue(name, out var platform) ? platform as Platform : null;

        public Platform GetPlatformByName(string name) => GetPlatform(name?.Trim());

        /// <summary>The folder for the platform's games: the one set for the platform, or Games/&lt;platform&gt;.</summary>
        public string GetPlatformFolder(string platform) =>
            GetPlatform(platform)?.GetGamesFolderPath(false) ?? Path.Combine("Games", NamingHelper.CoerceValidFileName(platform ?? string.Empty));

        /// <summary>The names of the library's platforms, emulated and/or not, optionally with the platform categories.</summary>
        public CaseInsensitiveStringCollection GetAllPlatforms(bool emulated, bool unemulated = true, bool highscores = false, bool mobygames = false, bool metadata = false, bool media = false, bool music = false, bool logicalConstructs = false, bool metadataFiles = false, bool ver = false)
        {
            var names = new CaseInsensitiveStringCollection();
            names.AddRange(Platforms.Values.Where(p => p.IsEmulated ? emulated : unemulated).Select(p => p.Name));
            if (logicalConstructs)
            {
                names.AddRange(PlatformCategories.Values.Select(c => c.Name));
            }

            names.Sort();
            return names;
        }

        /// <summary>The library's platforms together with the platforms its games name, the names they are scraped as and the games database's platforms.</summary>
        public CaseInsensitiveStringCollection GetAllPlatformsWithDefaults(bool emulated)
        {
            var names = GetAllPlatforms(emulated);
            names.AddRange(global::Unbroken.ValtaLor.Search.LocalDb.GetPlatforms().Where(p => emulated || !p.IsEmulated).Select(p => p.Name));
            names.AddRange(Games.Values.Select(g => g.Platform));
            names.AddRange(Platforms.Values.Select(p => p.ScrapeAs));
            names.Sort();
            return names;
        }

        /// <summary>Adds a platform for each platform name that games use but the library lacks.</summary>
        public bool AddMissingPlatforms(bool save)
        {
            var added = false;
            foreach (var name in Games.Values.Select(g => g.Platform?.Trim()).Where(n => !string.IsNullOrEmpty(n)).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (Platforms.TryAdd(name, new Platform(name)))
                {
                    added = true;
                }
            }

            if (added)
            {
                PlatformsChanged = true;
                if (save)
                {
                    Save(DataFile.Platforms);
                }
            }

            return added;
        }

        /// <summary>Removes the platforms that have no games left; answers the names of those removed.</summary>
        public List<string> RemoveEmptyPlatforms()
        {
            var used = new HashSet<string>(Games.Values.Select(g => g.Platform ?? string.Empty), StringComparer.OrdinalIgnoreCase);
            var removed = new List<string>();
            foreach (var platform in Platforms.Values.Where(p => !used.Contains(p.Name)).ToList())
            {
                if (TryRemovePlatform(platform))
                {
                    removed.Add(platform.Name);
                }
            }

            return removed;
        }

        /// <summary>
        /// Removes a platform with its places in the sidebar tree and its emulator links (its games are removed by the caller).
        /// </summary>
        public bool TryRemovePlatform(PlatformBase platform)
        {
            if (platform?.Name == null || !Platforms.TryRemove(platform.Name, out _))
            {
                return false;
            }

            foreach (var parent in Parents.Values.Where(p => NameIs(p.PlatformName, platform.Name) || NameIs(p.ParentPlatformName, platform.Name)).ToList())
            {
                Parents.TryRemove(parent.Id, out _);
            }

            foreach (var emulator in Emulators.Values)
            {
                if (emulator.Platforms?.RemoveAll(p => NameIs(p.Platform, platform.Name)) > 0)
                {
                    EmulatorsChanged = true;
                }
            }

            PlatformsChanged = true;
            ParentsChanged = true;
            return true;
        }

        /// <summary>Removes a platform category with its places in the sidebar tree; what sat under it moves to the top.</summary>
        public bool TryRemovePlatformCategory(PlatformCategory category)
        {
            if (category?.Name == null || !PlatformCategories.TryRemove(category.Name, out _))
            {
                return false;
            }

            foreach (var parent in Parents.Values.Where(p => NameIs(p.PlatformCategoryName, category.Name) || NameIs(p.ParentPlatformCategoryName, category.Name)).ToList())
            {
                Parents.TryRemove(parent.Id, out _);
            }

            PlatformsChanged = true;
            ParentsChanged = true;
            return true;
        }

        public bool AddPlaylist(Playlist playlist) => playlist != null && Playlists.TryAdd(playlist.PlaylistId, playlist);

        /// <summary>Removes a playlist with its places in the sidebar tree.</summary>
        public bool TryRemovePlaylist(Playlist playlist)
        {
            if (playlist?.PlaylistId == null || !Playlists.TryRemove(playlist.PlaylistId, out _))
            {
                return false;
            }

            foreach (var parent in Parents.Values.Where(p => p.PlaylistId == playlist.PlaylistId || p.ParentPlaylistId == playlist.PlaylistId).ToList())
            {
                Parents.TryRemove(parent.Id, out _);
            }

            ParentsChanged = true;
            return true;
        }

        /// <summary>
        /// Takes a renamed platform's or category's old name out of its dictionary (which ignores case); when the new name
        /// differs only in letter case the entry stays, under the new name.
        /// </summary>
        public static bool RemoveRenamed<T>(ConcurrentDictionary<string, T> items, string oldName, string newName, out T item)
        {
            if (!items.TryRemove(oldName, out item))
            {
                return false;
            }

            if (NameIs(oldName, newName))
            {
                items[newName] = item;
            }

            return true;
        }

        /// <summary>
        /// Moves to a renamed platform's new name what is kept under its name: the emulators' links to it, and the media
        /// folders its games' media are looked up in (Images, Videos, Manuals, Music/&lt;platform&gt;) with the games'
        /// manual and music paths into them; a folder stays where the new name already has one.
        /// </summary>
        public void RenamePlatformLinks(string oldName, string newName)
        {
            foreach (var link in Emulators.Values.SelectMany(e => e.Platforms ?? new List<EmulatorPlatform>()).Where(p => NameIs(p.Platform, oldName)))
            {
                link.Platform = newName;
                EmulatorsChanged = true;
            }

            foreach (var kind in NameIs(oldName, newName) ? new string[0] : new[] { "Images", "Videos", "Manuals", "Music" })
            {
                var from = FileHelper.GetFullPath(Path.Combine(kind, NamingHelper.CoerceValidFileName(oldName)));
                var to = FileHelper.GetFullPath(Path.Combine(kind, NamingHelper.CoerceValidFileName(newName)));
                if (!Directory.Exists(from) || Directory.Exists(to))
                {
                    continue;
                }

                Directory.Move(from, to);
                foreach (var game in Games.Values)
                {
                    game.ManualPath = MovedPath(game.ManualPath, from, to);
                    game.MusicPath = MovedPath(game.MusicPath, from, to);
                }
            }
        }

        private static string MovedPath(string path, string from, string to) =>
            !string.IsNullOrWhiteSpace(path) && FileHelper.GetFullPath(path).StartsWith(from + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                ? FileHelper.GetRelativePath(to + FileHelper.GetFullPath(path).Substring(from.Length))
                : path;

        /// <summary>
        /// Whether a playlist other than <paramref name="playlist"/> already has the name: playlists are saved to files
        /// named after them, so names that only differ in case (or in characters a file name cannot hold) clash too.
        /// </summary>
        public bool IsPlaylistNameUsed(string name, Playlist playlist)
        {
            var path = GetPlaylistPath(new Playlist(name));
            return Playlists.Values.Any(p => p.PlaylistId != playlist?.PlaylistId && string.Equals(GetPlaylistPath(p), path, StringComparison.OrdinalIgnoreCase));
        }

        public List<string> GetAllPlaylistNames() =>
            Playlists.Values.Select(p => p.Name).Where(n => !string.IsNullOrEmpty(n)).OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).ToList();

        private static bool NameIs(string name, string other) => name != null && string.Equals(name, other, StringComparison.OrdinalIgnoreCase);

        #endregion

        #region Emulators

        public List<Emulator> GetAllEmulators() => Emulators.Values.OrderBy(e => e.Title, StringComparer.CurrentCultureIgnoreCase).ToList();

        /// <summary>The emulators set up for a platform; with includeWithoutPlatforms also those set up for no platform.</summary>
        public List<Emulator> GetAllEmulatorsForPlatform(string platform, bool includeWithoutPlatforms) =>
            GetAllEmulators()
                .Where(e => e.Platforms?.Any(p => NameIs(p.Platform, platform)) == true
                            || (includeWithoutPlatforms && (e.Platforms == null || e.Platforms.Count == 0)))
                .ToList();

        public bool GetDoEmulatorsExistWithoutPlatforms() => Emulators.Values.Any(e => e.Platforms == null || e.Platforms.Count == 0);

        /// <summary>The emulator marked as the platform's default, else the first emulator set up for the platform.</summary>
        public Emulator GetDefaultEmulatorForPlatform(string platform)
        {
            var emulators = GetAllEmulatorsForPlatform(platform, false);
            return emulators.FirstOrDefault(e => e.Platforms.Any(p => NameIs(p.Platform, platform) && p.IsDefault))
                   ?? emulators.FirstOrDefault();
        }

        /// <summary>A platform has one default emulator: the other emulators lose their mark on the platforms this one is marked the default of.</summary>
        public void KeepOneDefaultEmulator(Emulator emulator)
        {
            foreach (var platform in Emulators.Values.Where(e => e.Id != emulator.Id && e.Platforms != null).SelectMany(e => e.Platforms)
                         .Where(p => p.IsDefault && emulator.Platforms.Any(d => d.IsDefault && NameIs(d.Platform, p.Platform))))
            {
                platform.IsDefault = false;
                EmulatorsChanged = true;
            }
        }

        /// <summary>
        /// The pause screen settings a newly added emulator starts with: all use the pause screen; emulators that pause
        /// themselves (RetroArch, MAME) are not suspended; none is forced to the front.
        /// </summary>
        public static void GetDefaultEmulatorPauseScreenSettings(string emulatorName, out bool usePauseScreen, out bool suspendOnPause, out bool forceFocus)
        {
            var name = emulatorName ?? string.Empty;
            usePauseScreen = true;
            suspendOnPause = name.IndexOf("RetroArch", StringComparison.OrdinalIgnoreCase) < 0 && name.IndexOf("MAME", StringComparison.OrdinalIgnoreCase) < 0;
            forceFocus = false;
        }

        #endregion

        #region Settings

        public BigBoxSettings GetGlobalBigBoxSettings() => BigBoxSettings;

        /// <summary>Whether an image type is ticked by default for downloads: the user's choice, else the common types.</summary>
        public bool ShouldSelectImageType(string imageType)
        {
            if (imageType != null && ImageTypeSettings.TryGetValue(imageType, out var settings))
            {
                return settings.IsDefault;
            }

            return DefaultSelectedImageTypes.Contains(imageType);
        }

        private static readonly HashSet<string> DefaultSelectedImageTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Box - Front", "Box - Back", "Clear Logo", "Screenshot - Gameplay", "Fanart - Background", "Banner",
        };

        public static string GetFrontImageDefaultPriorities() => "Box - Front,Box - Front - Reconstructed,Fanart - Box - Front,Advertisement Flyer - Front,Arcade - Cabinet,Screenshot - Game Title,Screenshot - Gameplay,Clear Logo";

        public static string GetBackImageDefaultPriorities() => "Box - Back,Box - Back - Reconstructed,Fanart - Box - Back,Advertisement Flyer - Back";

        public static string GetBackgroundImageDefaultPriorities() => "Fanart - Background,Screenshot - Gameplay,Screenshot - Game Title";

        public static string GetScreenshotImageDefaultPriorities() => "Screenshot - Gameplay,Screenshot - Game Title,Screenshot - Game Select,Screenshot - High Scores,Screenshot - Game Over";

        public static string GetMarqueeImageDefaultPriorities() => "Arcade - Marquee,Banner,Clear Logo";

        public static string GetBox3dImageDefaultPriorities() => "Box - 3D,Box - Front,Box - Front - Reconstructed";

        public static string GetCartFrontImageDefaultPriorities() => "Cart - Front,Disc,Box - Front";

        public static string GetCartBackImageDefaultPriorities() => "Cart - Back,Box - Back";

        public static string GetCart3dImageDefaultPriorities() => "Cart - 3D,Cart - Front,Disc";

        public static string GetVideoTypeDefaultPriorities() => "Video Snap,Trailer,Theme Video";

        #endregion

        /// <summary>The layout of Data/Platforms.xml.</summary>
        [XmlRoot("Platforms")]
        public class PlatformsFile
        {
            [XmlElement("Platform")] public List<Platform> Platforms { get; set; } = new List<Platform>();
            [XmlElement("PlatformCategory")] public List<PlatformCategory> PlatformCategories { get; set; } = new List<PlatformCategory>();
            [XmlElement("Parent")] public List<Parent> Parents { get; set; } = new List<Parent>();
            [XmlElement("GameController")] public List<GameController> GameControllers { get; set; } = new List<GameController>();
            [XmlElement("ImageTypeSettings")] public List<ImageTypeSettings> ImageTypeSettings { get; set; } = new List<ImageTypeSettings>();
            [XmlElement("IgnoredGameId")] public List<string> IgnoredGameIds { get; set; } = new List<string>();
            [XmlElement("StartupApp")] public List<StartupAppSettings> StartupApps { get; set; } = new List<StartupAppSettings>();
        }
    }
}
