namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Plugins.Data;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The details pane when the sidebar selects no game but a platform, a platform category, a playlist or another
    /// filter (a developer, a genre...): its name and notes, the games it holds, and for a platform, category or playlist its pictures
    /// and video; a platform also shows its facts from the games database. The Options' platform details page (the ShowPlatform…
    /// settings) chooses which of these show.
    /// </summary>
    public class PlatformFiltersDetailsViewModel : GameDetailsViewModel
    {
        private ImageSource m_BannerImage;
        private ImageSource m_FanartImage;
        private ImageSource m_DeviceImage;

        public PlatformFiltersDetailsViewModel(Platform platform, Brush backgroundBrush = null, IEnumerable<Game> games = null)
            : this(platform, platform?.Name, platform?.Notes, FilterTypes.Platform, games, backgroundBrush)
        {
        }

        public PlatformFiltersDetailsViewModel(PlatformCategory platformCategory, Brush backgroundBrush = null, IEnumerable<Game> games = null)
            : this(platformCategory, platformCategory?.Name, platformCategory?.Notes, FilterTypes.PlatformCategory, games, backgroundBrush)
        {
        }

        public PlatformFiltersDetailsViewModel(Playlist playlist, Brush backgroundBrush = null, IEnumerable<Game> games = null)
            : this(playlist, playlist?.Name, playlist?.Notes, FilterTypes.Playlists, games, backgroundBrush)
        {
        }

        /// <summary>The details of another sidebar filter: its type (<see cref="FilterTypes"/>) and value.</summary>
        public PlatformFiltersDetailsViewModel(string filterType, string value, IEnumerable<Game> games, Brush backgroundBrush = null)
            : this(null, value, null, filterType, games, backgroundBrush)
        {
        }

        private PlatformFiltersDetailsViewModel(IPlatform platform, string name, string notes, string filterType, IEnumerable<Game> games, Brush backgroundBrush)
            : base(null, backgroundBrush, null)
        {
            Platform = platform;
            FilterType = filterType;
            Games = games?.ToList() ?? new List<Game>();
            Title = name ?? string.Empty;
            PlatformReleaseDate = null;
            var settings = Root.DataManager.Settings;
            if (settings.ShowPlatformNotes && !string.IsNullOrWhiteSpace(notes))
            {
                Notes = notes;
                NotesVisibility = Visibility.Visible;
            }

            BackgroundBrush = backgroundBrush;
            if (platform is Platform shownPlatform)
            {
                AddPlatformFacts(shownPlatform, settings);
            }

            AddGameFacts(settings);
            if (platform == null)
            {
                return;
            }

            LoadImage(settings.ShowPlatformBanner, platform.Name, "Banner", image => BannerImage = image);
            LoadImage(settings.ShowPlatformFanart, platform.Name, "Fanart", image => FanartImage = image);
            LoadImage(settings.ShowPlatformDevice, platform.Name, "Device", image => DeviceImage = image);
            var setVideoPath = platform switch
            {
                PlatformBase p => p.VideoPath,
                PlatformCategory c => c.VideoPath,
                Playlist l => l.VideoPath,
                _ => null,
            };
            var video = settings.ShowPlatformVideo ? PlatformMedia.GetVideoPath(platform.Name, setVideoPath, false, false) : null;
            PlatformVideo = video == null ? null : new Uri(video);
        }

        /// <summary>The platform, platform category or playlist shown; null for another filter.</summary>
        public IPlatform Platform { get; }

        public string FilterType { get; }

        /// <summary>The games the filter selects in the list.</summary>
        public List<Game> Games { get; }

        public ImageSource BannerImage
        {
            get => m_BannerImage;
            private set
            {
                m_BannerImage = value;
                NotifyOfPropertyChange(() => BannerImage);
            }
        }

        /// <summary>The background picture.</summary>
        public ImageSource FanartImage
        {
            get => m_FanartImage;
            private set
            {
                m_FanartImage = value;
                NotifyOfPropertyChange(() => FanartImage);
            }
        }

        public ImageSource DeviceImage
        {
            get => m_DeviceImage;
            private set
            {
                m_DeviceImage = value;
                NotifyOfPropertyChange(() => DeviceImage);
            }
        }

        /// <summary>The video of the platform, category or playlist; null when none is shown.</summary>
        public Uri PlatformVideo { get; }

        // loads the first picture of the type, when it is to be shown
        private static void LoadImage(bool show, string name, string imageType, Action<ImageSource> setImage)
        {
            var path = show ? PlatformMedia.GetImagePaths(name, imageType).FirstOrDefault() : null;
            if (path != null)
            {
                ImageLoader.Enqueue(path, setImage);
            }
        }

        // the platform's facts from the games database (found by its "scrape as" name, else its own) and its default emulator
        private void AddPlatformFacts(Platform platform, Settings settings)
        {
            var facts = LocalDb.GetPlatform(string.IsNullOrWhiteSpace(platform.ScrapeAs) ? platform.Name : platform.ScrapeAs);
            if (facts != null)
            {
                AddFact(settings.ShowPlatformReleaseDate, Strings.FieldReleaseDate, facts.ReleaseDate?.ToShortDateString());
                AddFact(settings.ShowPlatformDeveloper, Strings.FieldDeveloper, facts.Developer);
                AddFact(settings.ShowPlatformManufacturer, Strings.FieldManufacturer, facts.Manufacturer);
                AddFact(settings.ShowPlatformCpu, Strings.FieldCpu, facts.Cpu);
                AddFact(settings.ShowPlatformMemory, Strings.FieldMemory, facts.Memory);
                AddFact(settings.ShowPlatformGraphics, Strings.FieldGraphics, facts.Graphics);
                AddFact(settings.ShowPlatformSound, Strings.FieldSound, facts.Sound);
                AddFact(settings.ShowPlatformDisplay, Strings.FieldDisplay, facts.Display);
                AddFact(settings.ShowPlatformMedia, Strings.FieldMedia, facts.Media);
                AddFact(settings.ShowPlatformMaxControllers, Strings.FieldMaxControllers, facts.MaxControllers);
            }

            AddFact(settings.ShowPlatformDefaultEmulator, Strings.LabelDefaultEmulatorBasic, Root.DataManager.GetDefaultEmulatorForPlatform(platform.Name)?.Title);
        }

        // what the games shown add up to
        private void AddGameFacts(Settings settings)
        {
            var lastPlayed = Games.Where(g => g.LastPlayedDate.HasValue).OrderByDescending(g => g.LastPlayedDate).FirstOrDefault();
            var mostPlayed = Games.Where(g => g.PlayCount > 0).OrderByDescending(g => g.PlayCount).ThenByDescending(g => g.PlayTime).FirstOrDefault();
            var playTime = Games.Sum(g => (long)g.PlayTime);
            AddFact(settings.ShowPlatformTotalGames, Strings.FieldTotalGames, Games.Count.ToString(CultureInfo.CurrentCulture));
            AddFact(settings.ShowPlatformGamesCompleted, Strings.FieldGamesCompleted, Games.Count(g => g.Completed).ToString(CultureInfo.CurrentCulture));
            AddFact(settings.ShowPlatformPlayCount, Strings.FieldPlayCount, Games.Sum(g => (long)g.PlayCount).ToString(CultureInfo.CurrentCulture));
            AddFact(settings.ShowPlatformPlaytime, Strings.FieldPlayTime, string.Format(CultureInfo.CurrentCulture, "{0}h {1:D2}m {2:D2}s", playTime / 3600, playTime / 60 % 60, playTime % 60));
            AddFact(settings.ShowPlatformLastPlayedDate, Strings.FieldLastPlayedDate, lastPlayed?.LastPlayedDate?.ToShortDateString());
            AddFact(settings.ShowPlatformLastPlayedGame, Strings.FieldLastPlayedGame, lastPlayed?.Title);
            AddFact(settings.ShowPlatformMostPlayedGame, Strings.FieldMostPlayedGame, mostPlayed?.Title);
        }

        private void AddFact(bool show, string header, string value)
        {
            if (show && !string.IsNullOrWhiteSpace(value))
            {
                VisibleMetadata.Add(new HeaderValuesPair(header, value.Trim()));
            }
        }
    }
}
