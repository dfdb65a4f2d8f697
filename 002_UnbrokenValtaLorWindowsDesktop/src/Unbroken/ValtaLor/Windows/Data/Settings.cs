namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// The user's settings, saved as Data/Settings.xml. Each public read/write property is one element,
    /// written with its type converter (colours, fonts, enums, numbers, dates); the priority lists are read from their comma strings.
    /// </summary>
    [XmlRoot("Settings")]
    public class Settings : IXmlSerializable
    {
        /// <summary>
        /// How a storefront's games are imported automatically. The two name sets are used by different screens.
        /// </summary>
        public enum AutomatedImport
        {
            None = 0,
            Off = 0,
            InstalledGames = 1,
            InstalledOnly = 1,
            AllGames = 2,
            All = 2,
        }

        public bool AlignSidebarCountsRight { get; set; }
        public bool AllowDeletingRoms { get; set; }
        public bool AlwaysShowImagesFullscreen { get; set; }
        public bool AlwaysShowSystemTrayIcon { get; set; } = true;
        public AutomatedImport AmazonAutoImport { get; set; }
        public bool AutoAddObsRecordings { get; set; }
        public bool AutoPlayDetailsVideo { get; set; } = true;
        public bool? AutoPlayMusic { get; set; }
        public string BackImageTypePriorities { get; set; } = DataManager.GetBackImageDefaultPriorities();
        public List<string> BackImageTypes => SplitPriorities(BackImageTypePriorities);
        public bool? BackgroundBoxArt { get; set; }
        public int BackgroundFade { get; set; } = 200;
        public string BackgroundImage { get; set; }
        public string BackgroundImageTypePriorities { get; set; } = DataManager.GetBackgroundImageDefaultPriorities();
        public List<string> BackgroundImageTypes => SplitPriorities(BackgroundImageTypePriorities);
        public bool BackgroundUpdateDownloads { get; set; }
        public bool? BackgroundWallpaper { get; set; }
        public bool BetaUpgrades { get; set; }
        public string Box3DImageTypePriorities { get; set; } = DataManager.GetBox3dImageDefaultPriorities();
        public List<string> Box3DImageTypes => SplitPriorities(Box3DImageTypePriorities);
        public bool BoxAlignText { get; set; }
        public int BoxBackgroundOpacity { get; set; } = 255;
        public int BoxTextOutlineOpacity { get; set; } = 255;
        public int BoxTextOutlineThickness { get; set; }
        public bool? ButtonBar { get; set; }
        public string Cart3DImageTypePriorities { get; set; } = DataManager.GetCart3dImageDefaultPriorities();
        public List<string> Cart3DImageTypes => SplitPriorities(Cart3DImageTypePriorities);
        public string CartBackImageTypePriorities { get; set; } = DataManager.GetCartBackImageDefaultPriorities();
        public List<string> CartBackImageTypes => SplitPriorities(CartBackImageTypePriorities);
        public string CartFrontImageTypePriorities { get; set; } = DataManager.GetCartFrontImageDefaultPriorities();
        public List<string> CartFrontImageTypes => SplitPriorities(CartFrontImageTypePriorities);
        public bool CenterText { get; set; } = true;
        public bool? CheckForUpdates { get; set; }
        public bool CloseToSystemTray { get; set; }
        public string CloudAuthenticationToken { get; set; }
        public bool ColorizeBackgroundFade { get; set; }
        public bool ColorizeGameDetailsPopup { get; set; }
        public bool ColorizeGameDividers { get; set; }
        public bool ColorizeGameSelections { get; set; }
        public bool ColorizeScrollBar { get; set; }
        public bool ConsiderCommunityStarRatings { get; set; } = true;
        public int ControlsBarHeight { get; set; } = 40;
        public Color DarkBackgroundColor { get; set; } = Color.FromArgb(255, 24, 24, 24);
        public bool DebugLog { get; set; }
        public string DefaultImageGroup { get; set; }
        public double? DetailsHeight { get; set; }
        public double? DetailsLocationX { get; set; }
        public double? DetailsLocationY { get; set; }
        public bool? DetailsMaximized { get; set; }
        public double? DetailsWidth { get; set; }
        public Color DialogAccentColor { get; set; } = Color.FromArgb(255, 0, 120, 215);
        public Color DialogBackgroundColor { get; set; } = Color.FromArgb(255, 32, 32, 32);
        public Color DialogBorderColor { get; set; } = Color.FromArgb(255, 80, 80, 80);
        public float DialogContrastMultiplier { get; set; } = 1.0f;
        public Color DialogForegroundColor { get; set; } = Color.White;
        public Color DialogHighlightColor { get; set; } = Color.FromArgb(255, 0, 90, 160);
        public bool DisableCheevoWarnings { get; set; }
        public bool DontSendTrayReminder { get; set; }
        public string DosBoxAutoHotkeyScript { get; set; }
        public bool DownloadMameCommunityHighScores { get; set; }
        public bool DynamicBoxSizing { get; set; } = true;
        public AutomatedImport EaAutoImport { get; set; }
        public string EmuMoviesPassword { get; set; }
        public string EmuMoviesUserId { get; set; }
        public bool? EnableAutomatedImports { get; set; }
        public bool EnableBoxShadows { get; set; } = true;
        public bool EnableGameCloudSync { get; set; }
        public bool EnableLedBlinky { get; set; }
        public bool EnableLocalDbSearch { get; set; } = true;
        public bool? EnableRomAutoImports { get; set; }
        public string EnabledBadges { get; set; }
        public AutomatedImport EpicGamesAutoImport { get; set; }
        public string EpicToken { get; set; }
        public bool? ExitDosBox { get; set; }
        public int? FiltersWidth { get; set; }
        public Color ForegroundColor { get; set; } = Color.White;
        public int? FormLocationX { get; set; }
        public int? FormLocationY { get; set; }
        public bool? FormMaximized { get; set; }
        public int? FormSizeX { get; set; }
        public int? FormSizeY { get; set; }
        public string FrontImageTypePriorities { get; set; } = DataManager.GetFrontImageDefaultPriorities();
        public List<string> FrontImageTypes => SplitPriorities(FrontImageTypePriorities);
        public int GameTextSpacingVertical { get; set; }
        public AutomatedImport GogAutoImport { get; set; }
        public bool GogLaunchWithClient { get; set; }
        public string GogProfileName { get; set; }
        public bool HideGamesMissingBackgroundImage { get; set; }
        public bool HideGamesMissingBoxFrontImage { get; set; }
        public bool HideGamesMissingClearLogoImage { get; set; }
        public bool HideGamesMissingScreenshotImage { get; set; }
        public bool HideGamesMissingVideos { get; set; }
        public bool HideSidebarAll { get; set; }
        public bool HideSidebarExists { get; set; }
        public bool HideSidebarNone { get; set; }
        public Color HighlightedBackgroundColor { get; set; } = Color.FromArgb(255, 0, 120, 215);
        public Color HighlightedBorderColor { get; set; } = Color.FromArgb(255, 0, 120, 215);
        public Guid Id { get; set; } = Guid.NewGuid();
        public bool ImportDefaultAutomaticallyMount { get; set; }
        public int? ImportDefaultBezelProjectOption { get; set; }
        public bool ImportDefaultCinematicThemeVideo { get; set; }
        public bool ImportDefaultLookForDosBoxConfFiles { get; set; }
        public bool ImportDefaultLookForGameSetupFiles { get; set; }
        public bool ImportDefaultLookForPdfFiles { get; set; }
        public int? ImportDefaultMediaLimit { get; set; }
        public bool ImportDefaultRemoveRoughMatches { get; set; }
        public bool ImportDefaultRenameGameFolders { get; set; }
        public bool ImportDefaultSearchGamesDatabase { get; set; }
        public bool ImportDefaultSteamTrailerVideo { get; set; }
        public int KeyboardGamePause { get; set; }
        public int KeyboardScreenshot { get; set; }
        public string Language { get; set; }
        public DateTime? LastCloudSync { get; set; }
        public DateTime? LastMetadataUpdate { get; set; }
        public string LastMetadataVersion { get; set; }
        public string LedBlinkyPath { get; set; }
        public bool LedBlinkyUseAdvanced { get; set; }
        public Color LightBackgroundColor { get; set; } = Color.FromArgb(255, 64, 64, 64);
        public bool ListView { get; set; }
        public string ListViewVisibleColumnIndexPriorities { get; set; }
        public string MarqueeImageTypePriorities { get; set; } = DataManager.GetMarqueeImageDefaultPriorities();
        public List<string> MarqueeImageTypes => SplitPriorities(MarqueeImageTypePriorities);
        public Color MenuBorderColor { get; set; } = Color.FromArgb(255, 80, 80, 80);
        public bool MinimizeOnGameLaunch { get; set; }
        public bool MinimizeToSystemTray { get; set; }
        public int MinimumCommunityRatingCountBeforeConsidering { get; set; } = 5;
        public int NextBoxPaddingHorizontal { get; set; } = 6;
        public int NextBoxPaddingVertical { get; set; } = 6;
        public float NextBoxSize { get; set; } = 0.1f;
        public int NextBoxSpacingHorizontal { get; set; } = 10;
        public int NextBoxSpacingVertical { get; set; } = 10;
        public int NextBoxTextLines { get; set; } = 2;
        public int NextBoxTextSpacingVertical { get; set; }
        public int NotificationType { get; set; }
        public string ObsExePath { get; set; }
        public string ObsRecordingsFolder { get; set; }
        public bool OriginLaunchWithClient { get; set; }
        public bool? PauseBeforeCommands { get; set; }
        public bool? PauseBeforeExit { get; set; }
        public bool PauseScreenMuting { get; set; } = true;
        public string PauseTheme { get; set; } = "Default";
        public string PossiblePortsXmlString { get; set; }
        public string RecommendedGamesXmlString { get; set; }
        public string RegionPriorities { get; set; }
        public List<string> Regions => SplitPriorities(RegionPriorities);
        public bool RestoreOnGameExit { get; set; } = true;
        public string RetroAchievementsApiKey { get; set; }
        public string RetroAchievementsUsername { get; set; }
        public string RetroArchNetplayLastNickname { get; set; }
        public string RetroArchNetplayLastServer { get; set; }
        public List<string> ScreenshotImageTypes => SplitPriorities(ScreenshotsImageTypePriorities);
        public string ScreenshotsImageTypePriorities { get; set; } = DataManager.GetScreenshotImageDefaultPriorities();
        public bool? ScrollBar { get; set; }
        public string ScummVmAutoHotkeyScript { get; set; }
        public Color SelectedBackgroundColor { get; set; } = Color.FromArgb(255, 0, 90, 160);
        public bool ShowBadges { get; set; }
        public bool ShowBrokenGames { get; set; }
        public bool? ShowCommands { get; set; }
        public bool ShowDetailCustomFields { get; set; } = true;
        public bool ShowDetailDates { get; set; } = true;
        public bool ShowDetailDeveloper { get; set; } = true;
        public bool ShowDetailFileName { get; set; } = true;
        public bool ShowDetailGenres { get; set; } = true;
        public bool ShowDetailInstalled { get; set; } = true;
        public bool ShowDetailLastPlayed { get; set; } = true;
        public bool ShowDetailMameAllTimeCommunityLeaderboard { get; set; } = true;
        public bool ShowDetailMameMonthlyCommunityLeaderboard { get; set; } = true;
        public bool ShowDetailMameWeeklyCommunityLeaderboard { get; set; } = true;
        public bool ShowDetailMameYearlyCommunityLeaderboard { get; set; } = true;
        public bool ShowDetailMaxPlayer { get; set; } = true;
        public bool ShowDetailNotes { get; set; } = true;
        public bool ShowDetailPlatform { get; set; } = true;
        public bool ShowDetailPlayCount { get; set; } = true;
        public bool ShowDetailPlayMode { get; set; } = true;
        public bool ShowDetailPlayTime { get; set; } = true;
        public bool ShowDetailPortable { get; set; } = true;
        public bool ShowDetailPublisher { get; set; } = true;
        public bool ShowDetailRating { get; set; } = true;
        public bool ShowDetailRegion { get; set; } = true;
        public bool ShowDetailReleaseDate { get; set; } = true;
        public bool ShowDetailReleaseType { get; set; } = true;
        public bool ShowDetailSeries { get; set; } = true;
        public bool ShowDetailSource { get; set; } = true;
        public bool ShowDetailStarRating { get; set; } = true;
        public bool ShowDetailStatus { get; set; } = true;
        public bool ShowDetailVideoUrl { get; set; } = true;
        public bool ShowDetailWikipediaUrl { get; set; } = true;
        public bool ShowDetailsVideo { get; set; } = true;
        public bool? ShowFilters { get; set; }
        public bool ShowHiddenGames { get; set; }
        public bool? ShowIconsOnHover { get; set; }
        public bool ShowPlatformBanner { get; set; } = true;
        public bool ShowPlatformCpu { get; set; } = true;
        public bool ShowPlatformDefaultEmulator { get; set; } = true;
        public bool ShowPlatformDeveloper { get; set; } = true;
        public bool ShowPlatformDevice { get; set; } = true;
        public bool ShowPlatformDisplay { get; set; } = true;
        public bool ShowPlatformFanart { get; set; } = true;
        public bool ShowPlatformGamesCompleted { get; set; } = true;
        public bool ShowPlatformGraphics { get; set; } = true;
        public bool ShowPlatformLastPlayedDate { get; set; } = true;
        public bool ShowPlatformLastPlayedGame { get; set; } = true;
        public bool ShowPlatformManufacturer { get; set; } = true;
        public bool ShowPlatformMaxControllers { get; set; } = true;
        public bool ShowPlatformMedia { get; set; } = true;
        public bool ShowPlatformMemory { get; set; } = true;
        public bool ShowPlatformMostPlayedGame { get; set; } = true;
        public bool ShowPlatformNotes { get; set; } = true;
        public bool ShowPlatformPlayCount { get; set; } = true;
        public bool ShowPlatformPlaytime { get; set; } = true;
        public bool ShowPlatformReleaseDate { get; set; } = true;
        public bool ShowPlatformSound { get; set; } = true;
        public bool ShowPlatformTotalGames { get; set; } = true;
        public bool ShowPlatformVideo { get; set; } = true;
        public bool ShowSideBar { get; set; } = true;
        public bool ShowSidebarCounts { get; set; }
        public bool ShowSidebarFanart { get; set; } = true;
        public bool? ShowSidebarIcons { get; set; }
        public bool ShowSidebarScreenshots { get; set; } = true;
        public bool ShowSubline { get; set; } = true;
        public bool ShowTextOnAllGames { get; set; }
        public bool? ShowVersions { get; set; }
        public bool ShuffleMusic { get; set; }
        public string SideBarField { get; set; } = FilterTypes.Platform;
        public int SideBarSize { get; set; } = 250;
        public string SideBarValueId { get; set; }
        public string SidebarAllText { get; set; } = "All";
        public string SidebarExistsText { get; set; } = "Exists";
        public Font SidebarFont { get; set; } = new Font("Segoe UI", 10f);
        public string SidebarNoneText { get; set; } = "None";
        public string SimilarGamesXmlString { get; set; }
        public string SortBy { get; set; } = "Title";
        public bool SortByDesc { get; set; }
        public bool StartObsWithGames { get; set; }
        public string StartupTheme { get; set; } = "Default";
        public string SteamApiKey { get; set; }
        public AutomatedImport SteamAutoImport { get; set; }
        public string SteamUserName { get; set; }
        public string Theme { get; set; } = "Default";
        public AutomatedImport UbisoftAutoImport { get; set; }
        public bool UploadMameCommunityHighScores { get; set; }
        public bool UploadStarRatings { get; set; } = true;
        public bool UseDefaultWindowsStyles { get; set; }
        public bool UseDeferredScrolling { get; set; }
        public bool UseOldSearchSyntax { get; set; }
        public bool UseRandomColorThemeOnStartup { get; set; }
        public bool UseStartupScreen { get; set; }
        public string VideoPlaybackEngine { get; set; } = "Windows Media Player";
        public string VideoTypePriorities { get; set; } = DataManager.GetVideoTypeDefaultPriorities();
        public double VolumeNext { get; set; } = 50;
        public Color WindowBorderColor { get; set; } = Color.FromArgb(255, 80, 80, 80);
        public string WindowsAutoHotkeyScript { get; set; }
        public string XboxAuthToken { get; set; }
        public AutomatedImport XboxAutoImport { get; set; }
        public string XboxLoginToken { get; set; }

        /// <summary>A priority list as the Options pages save it (names joined by commas), best first.</summary>
        private static List<string> SplitPriorities(string priorities) =>
            (priorities ?? string.Empty).Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();

        private static IEnumerable<PropertyInfo> StoredProperties =>
            typeof(Settings).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (var property in StoredProperties)
            {
                var value = property.GetValue(this);
                if (value == null)
                {
                    continue;
                }

                writer.WriteStartElement(property.Name);
                writer.WriteString(GetConverter(property.PropertyType).ConvertToInvariantString(value));
                writer.WriteEndElement();
            }
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var properties = StoredProperties.ToDictionary(p => p.Name);
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
            {
                return;
            }

            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (!properties.TryGetValue(reader.LocalName, out var property))
                {
                    reader.Skip();
                    continue;
                }

                var text = reader.ReadElementContentAsString();
                try
                {
                    property.SetValue(this, GetConverter(property.PropertyType).ConvertFromInvariantString(text));
                }
                catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException || ex.InnerException is FormatException || ex.InnerException is OverflowException)
                {
                    // A value that no longer reads keeps its default.
                }
            }

            reader.ReadEndElement();
        }

        private static TypeConverter GetConverter(Type type) =>
            TypeDescriptor.GetConverter(Nullable.GetUnderlyingType(type) ?? type);
    }
}
