namespace Unbroken.ValtaLor.Windows.Processes
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;

    /// <summary>
    /// What the metadata and media download was asked for (which games, which mode, which sources and media)
    /// and what it did (games updated, renamed games, errors).
    /// </summary>
    public class DownloadMetadataTask
    {
        public DownloadMetadataTask(List<string> gameIds, DownloadMode downloadMode, bool searchLocalDb, List<string> emuMoviesMediaTypes,
            IEnumerable<string> imageTypesToDownload, bool downloadSteamTrailerVideo, bool downloadBigBoxCinematixGameThemeVideo,
            bool prioritizeSteamMetadata, bool prioritizeGogMetadata, bool prioritizeEpicGamesMetadata, bool prioritizeOriginMetadata,
            bool removeRoughDuplicates, int? mediaLimit, bool downloadSystemBezels, bool downloadThemeBezels, bool preferThemeBezels)
        {
            GameIds = gameIds;
            DownloadMode = downloadMode;
            SearchLocalDb = searchLocalDb;
            EmuMoviesMediaTypes = emuMoviesMediaTypes?.Where(t => !string.IsNullOrEmpty(t)).ToList() ?? new List<string>();
            ImageTypesToDownload = imageTypesToDownload?.ToList() ?? new List<string>();
            DownloadSteamTrailerVideo = downloadSteamTrailerVideo;
            DownloadBigBoxCinematixGameThemeVideo = downloadBigBoxCinematixGameThemeVideo;
            PrioritizeSteamMetadata = prioritizeSteamMetadata;
            PrioritizeGogMetadata = prioritizeGogMetadata;
            PrioritizeEpicGamesMetadata = prioritizeEpicGamesMetadata;
            PrioritizeOriginMetadata = prioritizeOriginMetadata;
            RemoveRoughDuplicates = removeRoughDuplicates;
            MediaLimit = mediaLimit;
            DownloadSystemBezels = downloadSystemBezels;
            DownloadThemeBezels = downloadThemeBezels;
            PreferThemeBezels = preferThemeBezels;
        }

        /// <summary>Raised by <see cref="Background"/> when the work is done, before <see cref="Finished"/>.</summary>
        public event EventHandler Worked;

        public event EventHandler Finished;

        /// <summary>The ids of the games to update; null for all games.</summary>
        public List<string> GameIds { get; set; }

        public DownloadMode DownloadMode { get; set; }

        /// <summary>What was chosen to update (games, platforms, playlists or all), as shown to the user.</summary>
        public string ModeName { get; set; }

        public bool SearchLocalDb { get; set; }

        public List<string> EmuMoviesMediaTypes { get; set; }

        public List<string> ImageTypesToDownload { get; set; }

        public bool DownloadSteamTrailerVideo { get; set; }

        public bool DownloadBigBoxCinematixGameThemeVideo { get; set; }

        public bool PrioritizeSteamMetadata { get; set; }

        public bool PrioritizeGogMetadata { get; set; }

        public bool PrioritizeEpicGamesMetadata { get; set; }

        public bool PrioritizeOriginMetadata { get; set; }

        public bool RemoveRoughDuplicates { get; set; }

        public int? MediaLimit { get; set; }

        public bool DownloadSystemBezels { get; set; }

        public bool DownloadThemeBezels { get; set; }

        public bool PreferThemeBezels { get; set; }

        /// <summary>The Epic account's games by id (null until read).</summary>
        public Dictionary<string, EpicGame> EpicGamesLibrary { get; set; }

        public bool SkipEpicGames { get; set; }

        public bool SkipPlaylistMetadata { get; set; }

        public bool Cancelled { get; set; }

        public ConcurrentBag<Game> Games { get; } = new ConcurrentBag<Game>();

        public ConcurrentBag<string> Errors { get; } = new ConcurrentBag<string>();

        /// <summary>Games whose title the download changed: id to (old title, media types queued under the new title).</summary>
        public ConcurrentDictionary<string, KeyValuePair<string, HashSet<string>>> RenamedGames { get; } = new ConcurrentDictionary<string, KeyValuePair<string, HashSet<string>>>();

        /// <summary>Platforms the download adds, by name.</summary>
        public ConcurrentDictionary<string, Platform> NewPlatforms { get; } = new ConcurrentDictionary<string, Platform>();

        /// <summary>Playlists the download adds, by id.</summary>
        public ConcurrentDictionary<string, Playlist> NewPlaylists { get; } = new ConcurrentDictionary<string, Playlist>();

        /// <summary>The library's games that the task updates: those of <see cref="GameIds"/> still in the library, or all when it is null.</summary>
        public List<Game> GetGames() =>
            GameIds == null
                ? Root.DataManager.Games.Values.OfType<Game>().ToList()
                : GameIds.Select(id => Root.DataManager.Games.TryGetValue(id, out var game) ? game as Game : null).Where(g => g != null).ToList();

        /// <summary>Reports the end of the work done in the background: raises <see cref="Worked"/> and then <see cref="Finished"/>.</summary>
        public void Background()
        {
            Worked?.Invoke(this, EventArgs.Empty);
            Finished?.Invoke(this, EventArgs.Empty);
        }
    }
}
