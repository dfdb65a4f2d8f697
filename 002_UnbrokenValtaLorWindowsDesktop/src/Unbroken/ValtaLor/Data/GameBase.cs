namespace Unbroken.ValtaLor.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Serialization;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The stored record of one game in the library: what is written to Data/Games.xml.
    /// </summary>
    [XmlInclude(typeof(Game))]
    public class GameBase
    {
        public const string SteamPrefix = "steam://rungameid/";
        public const string GogPrefix = "gog://";
        public const string EpicPrefix = "com.epicgames.launcher://apps/";
        public const string AmazonPrefix = "amazon-games://play/";
        public const string UplayPrefix = "uplay://launch/";
        public const string XboxPrefix = "xbox://";

        /// <summary>The process of the game being launched, while one runs.</summary>
        [XmlIgnore]
        public static Process LaunchingProcess { get; set; }

        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Title { get; set; }
        public string SortTitle { get; set; }
        public string Platform { get; set; }
        public string ApplicationPath { get; set; }
        public string CommandLine { get; set; }
        public string ConfigurationPath { get; set; }
        public string ConfigurationCommandLine { get; set; }
        public string RootFolder { get; set; }
        public string EmulatorId { get; set; }
        public string Developer { get; set; }
        public string Publisher { get; set; }
        public List<string> Genres { get; set; } = new List<string>();
        public string PlayMode { get; set; }
        public string Series { get; set; }
        public string Rating { get; set; }
        public string Region { get; set; }
        public string Status { get; set; }
        public string Source { get; set; }
        public string ReleaseType { get; set; }
        public string Version { get; set; }
        public string Notes { get; set; }
        public string VideoUrl { get; set; }
        public string WikipediaUrl { get; set; }
        public string ManualPath { get; set; }
        public string MusicPath { get; set; }
        public string CloneOf { get; set; }
        public string GogAppId { get; set; }
        public string OriginAppId { get; set; }
        public string OriginInstallPath { get; set; }
        public string RetroAchievementsHash { get; set; }
        public string RetroAchievementsId { get; set; }
        public float? RetroAchievementsHardcoreProgress { get; set; }
        public float? RetroAchievementsSoftcoreProgress { get; set; }
        public string DosBoxConfigurationPath { get; set; }
        public string CustomDosBoxVersionPath { get; set; }
        public string ScummVmGameDataFolderPath { get; set; }
        public string PauseAutoHotkeyScript { get; set; }
        public string ResumeAutoHotkeyScript { get; set; }
        public string ResetAutoHotkeyScript { get; set; }
        public string SaveStateAutoHotkeyScript { get; set; }
        public string LoadStateAutoHotkeyScript { get; set; }
        public string SwapDiscsAutoHotkeyScript { get; set; }
        public int? ValtaLorDbId { get; set; }
        public int? MaxPlayers { get; set; }
        public int PlayCount { get; set; }
        public int PlayTime { get; set; }
        public int StartupLoadDelay { get; set; }
        public int CommunityStarRatingTotalVotes { get; set; }
        public float StarRatingFloat { get; set; }
        public float CommunityStarRating { get; set; }
        public DateTime DateAdded { get; set; } = DateTime.Now;
        public DateTime DateModified { get; set; } = DateTime.Now;
        public DateTime? ReleaseDate { get; set; }
        public DateTime? LastPlayedDate { get; set; }
        public bool Favorite { get; set; }
        public bool Completed { get; set; }
        public bool Broken { get; set; }
        public bool Hide { get; set; }
        public bool? Installed { get; set; }
        public bool Portable { get; set; }
        public bool UseDosBox { get; set; }
        public bool UseScummVm { get; set; }
        public bool? HasSteamAchievements { get; set; }
        public bool? HasGogAchievements { get; set; }
        public bool HasMameHighScoreSupport { get; set; }
        public bool AggressiveWindowHiding { get; set; }
        public bool DisableShutdownScreen { get; set; }
        public bool HideAllNonExclusiveFullscreenWindows { get; set; }
        public bool HideMouseCursorInGame { get; set; }
        public bool OverrideDefaultPauseScreenSettings { get; set; }
        public bool OverrideDefaultStartupScreenSettings { get; set; }
        public bool UsePauseScreen { get; set; }
        public bool UseStartupScreen { get; set; }
        public bool SuspendProcessOnPause { get; set; }
        public bool ForcefulPauseScreenActivation { get; set; }
        public AdditionalApplicationCollection AdditionalApplications { get; set; } = new AdditionalApplicationCollection();
        public List<AlternateName> AlternateNames { get; set; } = new List<AlternateName>();
        public List<CustomField> CustomFields { get; set; } = new List<CustomField>();
        public List<GameControllerSupport> Controllers { get; set; } = new List<GameControllerSupport>();
        public List<Mount> Mounts { get; set; } = new List<Mount>();

        [XmlIgnore]
        public string[] Developers => SplitValues(Developer);

        [XmlIgnore]
        public string[] Publishers => SplitValues(Publisher);

        [XmlIgnore]
        public string[] PlayModes => SplitValues(PlayMode);

        [XmlIgnore]
        public string[] SeriesValues => SplitValues(Series);

        [XmlIgnore]
        public string SortTitleOrTitle => string.IsNullOrWhiteSpace(SortTitle) ? Title : SortTitle;

        [XmlIgnore]
        public string GenresString
        {
            get => GetGenresString(false);
            set => Genres = SplitValues(value).ToList();
        }

        /// <summary>The user's star rating; without one, the community's when Options consider it and it has enough votes.</summary>
        [XmlIgnore]
        public float CommunityOrLocalStarRating => StarRatingFloat > 0.01f ? StarRatingFloat
            : Unbroken.ValtaLor.Windows.Root.DataManager?.Settings is { } settings && (!settings.ConsiderCommunityStarRatings
                || CommunityStarRatingTotalVotes < settings.MinimumCommunityRatingCountBeforeConsidering) ? 0f : CommunityStarRating;

        [XmlIgnore]
        public double PlayTimeHours => PlayTime / 3600.0;

        [XmlIgnore]
        public bool HasXboxGameId => HasStoreId(XboxPrefix, out _, false);

        public string GetGenresString(bool withSpaces) => string.Join(withSpaces ? "; " : ";", Genres ?? new List<string>());

        public bool HasSteamAppId(out string steamAppId, bool includeAdditionalApplications = false) =>
            HasStoreId(SteamPrefix, out steamAppId, includeAdditionalApplications);

        public bool HasEpicGamesId(out string epicGamesId, bool includeAdditionalApplications = false)
        {
            var found = HasStoreId(EpicPrefix, out epicGamesId, includeAdditionalApplications);
            if (found)
            {
                var end = epicGamesId.IndexOf('?');
                if (end >= 0)
                {
                    epicGamesId = epicGamesId.Substring(0, end);
                }
            }

            return found;
        }

        public bool HasAmazonGamesId(ref string amazonGameId, bool includeAdditionalApplications = false)
        {
            var found = HasStoreId(AmazonPrefix, out var id, includeAdditionalApplications);
            if (found)
            {
                amazonGameId = id;
            }

            return found;
        }

        public bool HasUplayGameId(out string uplayGameId, bool includeAdditionalApplications = false) =>
            HasStoreId(UplayPrefix, out uplayGameId, includeAdditionalApplications);

        public bool HasGogAppId(out string gogAppId, bool includeAdditionalApplications = false)
        {
            if (!string.IsNullOrWhiteSpace(GogAppId))
            {
                gogAppId = GogAppId.Trim();
                return true;
            }

            if (HasStoreId(GogPrefix, out gogAppId, false))
            {
                return true;
            }

            if (includeAdditionalApplications)
            {
                var app = AdditionalApplications?.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a.GogAppId));
                if (app != null)
                {
                    gogAppId = app.GogAppId.Trim();
                    return true;
                }
            }

            return false;
        }

        public bool HasOriginAppId(bool includeAdditionalApplications = false) =>
            !string.IsNullOrWhiteSpace(OriginAppId)
            || (includeAdditionalApplications && AdditionalApplications?.Any(a => !string.IsNullOrWhiteSpace(a.OriginAppId)) == true);

        public bool HasOriginAppId(out string originAppId, bool includeAdditionalApplications = false)
        {
            originAppId = !string.IsNullOrWhiteSpace(OriginAppId) ? OriginAppId
                : includeAdditionalApplications ? AdditionalApplications?.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a.OriginAppId))?.OriginAppId : null;
            return !string.IsNullOrWhiteSpace(originAppId);
        }

        /// <summary>
        /// Finds the store id in the application path (prefix + id), or in an additional application's path when asked.
        /// </summary>
        public bool HasStoreId(string prefix, out string id, bool includeAdditionalApplications)
        {
            id = GetStoreId(ApplicationPath, prefix);
            if (id == null && includeAdditionalApplications && AdditionalApplications != null)
            {
                id = AdditionalApplications.Select(a => GetStoreId(a.ApplicationPath, prefix)).FirstOrDefault(i => i != null);
            }

            return id != null;
        }

        public static string GetStoreId(string applicationPath, string prefix)
        {
            var path = applicationPath?.Trim();
            if (string.IsNullOrEmpty(path) || !path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || path.Length == prefix.Length)
            {
                return null;
            }

            return path.Substring(prefix.Length);
        }

        private static string[] SplitValues(string value) =>
            string.IsNullOrWhiteSpace(value)
                ? new string[0]
                : value.Split(';').Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
    }
}
