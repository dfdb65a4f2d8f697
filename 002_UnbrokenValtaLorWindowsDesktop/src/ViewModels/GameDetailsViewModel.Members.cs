using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    // The members of the game details that the other partials use: the state the constructor (GameDetailsViewModel.Constructor.cs) fills, the
    // properties the view binds, the view parts found by name, and the loading steps run after construction.
    public partial class GameDetailsViewModel
    {
        public GameDetailsViewModel() : this(null, null, null)
        {
        }

        public GameDetailsViewModel(Game game) : this(game, null, null)
        {
        }

        #region State filled by the constructor

        private Visibility m_AchievementsVisibility;
        private Visibility m_AchievementsLoadingVisibility;
        private Visibility m_AchievementsErrorVisibility;
        private Visibility m_AchievementsLoginVisibility;
        private Visibility m_AchievementsProgressVisibility;
        private Visibility m_PlayVisibility;
        private Visibility m_FavoriteVisibility;
        private Visibility m_HighScoresLoadingVisibility;
        private Visibility m_HighScoresErrorVisibility;
        private Visibility m_MameLeaderboardLoadingVisibility;
        private Visibility m_PlayTimeVisibility;
        private Visibility m_PublisherVisibility;
        private Visibility m_WikipediaUrlVisibility;
        private Visibility m_VideoUrlVisibility;
        private Visibility m_MaxPlayersVisibility;
        private Visibility m_ReleaseTypeVisibility;
        private Visibility m_FanartVisibility;
        private Visibility m_ScreenshotsVisibility;
        private Visibility m_DatesVisibility;
        private Visibility m_VideoVisibility;
        private Visibility m_StarRatingVisibility;
        private Visibility m_FileVisibility;
        private Visibility m_PortableVisibility;
        private Visibility m_SourceVisibility;
        private Visibility m_StatusVisibility;
        private Visibility m_RegionVisibility;
        private Visibility m_PlayModeVisibility;
        private Visibility m_SeriesVisibility;
        private Visibility m_GenresVisibility;
        private Visibility m_RatingVisibility;
        private Visibility m_SimilarGamesLoadingVisibility;
        private Visibility m_RecommendedGamesLoadingVisibility;
        private Visibility m_PossiblePortsLoadingVisibility;
        private Visibility m_SuggestionsLoadingVisibility;
        private string m_AchievementsProgressText;
        private readonly AchievementsCollection m_Achievements;
        private Func<bool> m_IsWindowClosed;
        private readonly ActionCommand m_ViewAchievementsCommand;
        private readonly List<Image> m_StarRatingImages;
        private readonly BindableCollection<HeaderValuesPair> m_VisibleMetadata;
        private readonly BindableCollection<GameDocument> m_Documents;
        private string m_DeveloperPublisherLine;
        private HeaderValuesPair m_Platform;
        private HeaderValuesPair m_Publisher;
        private HeaderValuesPair m_Rating;
        private HeaderValuesPair m_Genres;
        private HeaderValuesPair m_Series;
        private HeaderValuesPair m_PlayMode;
        private HeaderValuesPair m_Region;
        private HeaderValuesPair m_Status;
        private HeaderValuesPair m_Source;
        private HeaderValuesPair m_Portable;
        private HeaderValuesPair m_File;
        private HeaderValuesPair m_PlayTime;
        private HeaderValuesPair m_ReleaseType;
        private HeaderValuesPair m_MaxPlayers;
        private HeaderValuesPair[] m_CustomFields;
        private string m_WikipediaUrl;
        private string m_VideoUrl;
        private string m_VideoPath;
        private bool m_IsCommunityStarRating;
        private string m_DatesText;
        private string[] m_ScreenshotImages;
        private string[] m_FanartImages;
        private GameSuggester m_SimilarGames;
        private GameSuggester m_RecommendedGames;
        private GameSuggester m_PossiblePorts;

        private HeaderValuesPair developer;
        private HeaderValuesPair installed;
        private HeaderValuesPair lastPlayed;
        private HeaderValuesPair playCount;
        private HeaderValuesPair releaseDate;
        private string notes;
        private string starRatingText;
        private string platformReleaseDate;
        private Visibility installedVisibility;
        private Visibility developerVisibility;
        private Visibility releaseDateVisibility;
        private Visibility noAchievementsAvailableVisibility;
        private Visibility notesVisibility;
        private Visibility playCountVisibility;
        private Visibility lastPlayedVisibility;
        private Visibility similarGamesVisibility;
        private Visibility possiblePortsVisibility;
        private Visibility highScoresSupportedVisibility;
        private Visibility highScoresNotSupportedVisibility;
        private Visibility mameLeaderboardVisibility;
        private Visibility mameLeaderboardYearlyVisibility;
        private Visibility mameLeaderboardMonthlyVisibility;
        private Visibility mameLeaderboardWeeklyVisibility;
        private ScrollBarVisibility scrollBarVisibility;
        private List<object> mameLeaderboard;
        private List<object> mameLeaderboardYearly;
        private List<object> mameLeaderboardMonthly;
        private List<object> mameLeaderboardWeekly;
        private Brush backgroundBrush;
        private Brush completeBrush;
        private Brush favoriteBrush;
        private double starRatingWidth;
        private float starRating;
        private bool mouseOverStarRatingBorder;

        #endregion

        #region Game and its details

        public Game Game
        {
            get => game;
            set
            {
                game = value;
                NotifyOfPropertyChange(() => Game);
            }
        }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        public string PlatformReleaseDate
        {
            get => platformReleaseDate;
            set
            {
                platformReleaseDate = value;
                NotifyOfPropertyChange(() => PlatformReleaseDate);
            }
        }

        public string DeveloperPublisherLine => m_DeveloperPublisherLine;

        public BindableCollection<HeaderValuesPair> VisibleMetadata => m_VisibleMetadata;

        public BindableCollection<GameDocument> Documents => m_Documents;

        public AchievementsCollection Achievements => m_Achievements;

        public ICommand ViewAchievementsCommand => m_ViewAchievementsCommand;

        public HeaderValuesPair Developer
        {
            get => developer;
            set
            {
                developer = value;
                NotifyOfPropertyChange(() => Developer);
            }
        }

        public HeaderValuesPair Publisher => m_Publisher;
        public HeaderValuesPair Rating => m_Rating;
        public HeaderValuesPair Genres => m_Genres;
        public HeaderValuesPair Series => m_Series;
        public HeaderValuesPair PlayMode => m_PlayMode;
        public HeaderValuesPair Region => m_Region;
        public HeaderValuesPair Status => m_Status;
        public HeaderValuesPair Source => m_Source;
        public HeaderValuesPair Portable => m_Portable;
        public HeaderValuesPair PlayTime => m_PlayTime;
        public HeaderValuesPair ReleaseType => m_ReleaseType;
        public HeaderValuesPair MaxPlayers => m_MaxPlayers;
        public HeaderValuesPair[] CustomFields => m_CustomFields;
        public ICommand PlayGameCommand { get; } = new PlayGameCommand();
        // The menus of .5, each opened under the button that asks for it (GetSenderCommand hands that button on).
        public ICommand ShowGameMenuCommand => new GetSenderCommand(ShowGameMenu);
        public ICommand ShowAppMenuCommand => new GetSenderCommand(ShowAppMenu);
        public ICommand ShowGameHamburgerMenuCommand => new GetSenderCommand(ShowGameHamburgerMenu);
        public ICommand PopOutGameDetailsCommand { get; } = new PopOutGameDetailsCommand();
        public string[] ScreenshotImages => m_ScreenshotImages;
        public string[] FanartImages => m_FanartImages;
        public string DatesText => m_DatesText;
        public Visibility DatesVisibility => m_DatesVisibility;
        public string WikipediaUrl => m_WikipediaUrl;
        public string VideoUrl => m_VideoUrl;
        public Visibility WikipediaUrlVisibility => m_WikipediaUrlVisibility;
        public Visibility VideoUrlVisibility => m_VideoUrlVisibility;
        public void OpenWikipediaUrl() => Root.OpenWebLink(WikipediaUrl);
        public void OpenVideoUrl() => Root.OpenWebLink(VideoUrl);
        public Uri VideoSource => string.IsNullOrEmpty(m_VideoPath) ? null : new Uri(m_VideoPath);

        public HeaderValuesPair Installed
        {
            get => installed;
            set
            {
                installed = value;
                NotifyOfPropertyChange(() => Installed);
            }
        }

        public HeaderValuesPair LastPlayed
        {
            get => lastPlayed;
            set
            {
                lastPlayed = value;
                NotifyOfPropertyChange(() => LastPlayed);
            }
        }

        public HeaderValuesPair PlayCount
        {
            get => playCount;
            set
            {
                playCount = value;
                NotifyOfPropertyChange(() => PlayCount);
            }
        }

        public HeaderValuesPair ReleaseDate
        {
            get => releaseDate;
            set
            {
                releaseDate = value;
                NotifyOfPropertyChange(() => ReleaseDate);
            }
        }

        public string Notes
        {
            get => notes;
            set
            {
                notes = value;
                NotifyOfPropertyChange(() => Notes);
            }
        }

        public string StarRatingText
        {
            get => starRatingText;
            set
            {
                starRatingText = value;
                NotifyOfPropertyChange(() => StarRatingText);
            }
        }

        private string GetTitleText(Game game)
        {
            if (string.IsNullOrWhiteSpace(game.Version))
                return game.Title;
            return game.Title + " (" + game.Version + ")";
        }

        private string GetPlatformReleaseDateText(Game game)
        {
            if (!game.ReleaseDate.HasValue)
                return game.Platform;
            if (string.IsNullOrWhiteSpace(game.Platform))
                return game.ReleaseDate.Value.Year.ToString(CultureInfo.CurrentCulture);
            return game.Platform + " - " + game.ReleaseDate.Value.Year.ToString(CultureInfo.CurrentCulture);
        }

        private static bool IsCustomFieldVisible(CustomField field)
        {
            return !string.IsNullOrWhiteSpace(field?.Name) && !string.IsNullOrWhiteSpace(field.Value);
        }

        private static HeaderValuesPair CreateCustomFieldPair(CustomField field)
        {
            return new HeaderValuesPair(field.Name.Trim() + ":", field.Value.Trim());
        }

        /// <summary>Shows again whether the game is installed (after an install or uninstall ran).</summary>
        public void UpdateInstalled()
        {
            if (Game == null || !Root.DataManager.Settings.ShowDetailInstalled)
                return;
            VisibleMetadata.Remove(Installed);
            if (Game.Installed.HasValue)
            {
                Installed = new HeaderValuesPair(Strings.LabelInstalled, Game.Installed.Value ? Strings.ValueYes : Strings.ValueNo, FilterTypes.Installed);
                VisibleMetadata.Add(Installed);
                InstalledVisibility = Visibility.Visible;
            }
            else
            {
                Installed = null;
                InstalledVisibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Visibilities

        public Visibility InstalledVisibility
        {
            get => installedVisibility;
            set { installedVisibility = value; NotifyOfPropertyChange(() => InstalledVisibility); }
        }

        public Visibility DeveloperVisibility
        {
            get => developerVisibility;
            set { developerVisibility = value; NotifyOfPropertyChange(() => DeveloperVisibility); }
        }

        public Visibility ReleaseDateVisibility
        {
            get => releaseDateVisibility;
            set { releaseDateVisibility = value; NotifyOfPropertyChange(() => ReleaseDateVisibility); }
        }

        public Visibility NoAchievementsAvailableVisibility
        {
            get => noAchievementsAvailableVisibility;
            set { noAchievementsAvailableVisibility = value; NotifyOfPropertyChange(() => NoAchievementsAvailableVisibility); }
        }

        public Visibility NotesVisibility
        {
            get => notesVisibility;
            set { notesVisibility = value; NotifyOfPropertyChange(() => NotesVisibility); }
        }

        public Visibility PlayCountVisibility
        {
            get => playCountVisibility;
            set { playCountVisibility = value; NotifyOfPropertyChange(() => PlayCountVisibility); }
        }

        public Visibility LastPlayedVisibility
        {
            get => lastPlayedVisibility;
            set { lastPlayedVisibility = value; NotifyOfPropertyChange(() => LastPlayedVisibility); }
        }

        public Visibility SimilarGamesVisibility
        {
            get => similarGamesVisibility;
            set { similarGamesVisibility = value; NotifyOfPropertyChange(() => SimilarGamesVisibility); }
        }

        public Visibility PossiblePortsVisibility
        {
            get => possiblePortsVisibility;
            set { possiblePortsVisibility = value; NotifyOfPropertyChange(() => PossiblePortsVisibility); }
        }

        public Visibility EditVisibility
        {
            get => editVisibility;
            set { editVisibility = value; NotifyOfPropertyChange(() => EditVisibility); }
        }

        public Visibility HighScoresSupportedVisibility
        {
            get => highScoresSupportedVisibility;
            set { highScoresSupportedVisibility = value; NotifyOfPropertyChange(() => HighScoresSupportedVisibility); }
        }

        public Visibility HighScoresNotSupportedVisibility
        {
            get => highScoresNotSupportedVisibility;
            set { highScoresNotSupportedVisibility = value; NotifyOfPropertyChange(() => HighScoresNotSupportedVisibility); }
        }

        public Visibility MameLeaderboardVisibility
        {
            get => mameLeaderboardVisibility;
            set { mameLeaderboardVisibility = value; NotifyOfPropertyChange(() => MameLeaderboardVisibility); }
        }

        public Visibility MameLeaderboardYearlyVisibility
        {
            get => mameLeaderboardYearlyVisibility;
            set { mameLeaderboardYearlyVisibility = value; NotifyOfPropertyChange(() => MameLeaderboardYearlyVisibility); }
        }

        public Visibility MameLeaderboardMonthlyVisibility
        {
            get => mameLeaderboardMonthlyVisibility;
            set { mameLeaderboardMonthlyVisibility = value; NotifyOfPropertyChange(() => MameLeaderboardMonthlyVisibility); }
        }

        public Visibility MameLeaderboardWeeklyVisibility
        {
            get => mameLeaderboardWeeklyVisibility;
            set { mameLeaderboardWeeklyVisibility = value; NotifyOfPropertyChange(() => MameLeaderboardWeeklyVisibility); }
        }

        public ScrollBarVisibility ScrollBarVisibility
        {
            get => scrollBarVisibility;
            set { scrollBarVisibility = value; NotifyOfPropertyChange(() => ScrollBarVisibility); }
        }

        // Set by the constructor (GameDetailsViewModel.Constructor.cs): the play and menu buttons, the star rating and the video show only when there is something to show.
        public Visibility PlayVisibility => m_PlayVisibility;
        public Visibility StarRatingVisibility => m_StarRatingVisibility;
        public Visibility VideoVisibility => m_VideoVisibility;
        public Visibility AchievementsVisibility => m_AchievementsVisibility;

        /// <summary>The MAME high scores show for a MAME game when the community high scores are downloaded.</summary>
        public Visibility MameHighScoresVisibility => Root.DataManager.Settings.DownloadMameCommunityHighScores && Game?.GetIsMameGame() == true ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region MAME leaderboards

        /// <summary>Opens the game's MAME community leaderboards; a player chosen there opens that player's high scores.</summary>
        public ICommand ShowMameLeaderboardsCommand => new ActionCommand(() => new WindowManager().ShowDialog(new MameGameLeaderboardsViewModel(Game)));

        public List<object> MameLeaderboard
        {
            get => mameLeaderboard;
            set { mameLeaderboard = value; NotifyOfPropertyChange(() => MameLeaderboard); }
        }

        public List<object> MameLeaderboardYearly
        {
            get => mameLeaderboardYearly;
            set { mameLeaderboardYearly = value; NotifyOfPropertyChange(() => MameLeaderboardYearly); }
        }

        public List<object> MameLeaderboardMonthly
        {
            get => mameLeaderboardMonthly;
            set { mameLeaderboardMonthly = value; NotifyOfPropertyChange(() => MameLeaderboardMonthly); }
        }

        public List<object> MameLeaderboardWeekly
        {
            get => mameLeaderboardWeekly;
            set { mameLeaderboardWeekly = value; NotifyOfPropertyChange(() => MameLeaderboardWeekly); }
        }

        #endregion

        #region Brushes and fonts

        public Brush BackgroundBrush
        {
            get => backgroundBrush;
            set { backgroundBrush = value; NotifyOfPropertyChange(() => BackgroundBrush); }
        }

        public Brush CompleteBrush
        {
            get => completeBrush;
            set { completeBrush = value; NotifyOfPropertyChange(() => CompleteBrush); }
        }

        public Brush FavoriteBrush
        {
            get => favoriteBrush;
            set { favoriteBrush = value; NotifyOfPropertyChange(() => FavoriteBrush); }
        }

        /// <summary>The stars are lit while the mouse is over them, faded otherwise.</summary>
        public Brush StarRatingBrush => mouseOverStarRatingBorder ? ForegroundBrush : FadedForegroundBrush;

        // The details use the user's sidebar font; the small text is that size, the larger texts scale from it.
        public FontFamily SmallFontFamily => new FontFamily(Root.DataManager.Settings.SidebarFont.FontFamily.Name);
        public double SmallFontSize => (double)(new FontSizeConverter().ConvertFrom(Root.DataManager.Settings.SidebarFont.Size.ToString(CultureInfo.InvariantCulture) + "pt") ?? 12.0);
        public FontWeight SmallFontWeight => Root.DataManager.Settings.SidebarFont.Bold ? FontWeights.Bold : FontWeights.Normal;
        public FontStyle SmallFontStyle => Root.DataManager.Settings.SidebarFont.Italic ? FontStyles.Italic : FontStyles.Normal;
        public FontFamily LargeFontFamily => SmallFontFamily;
        public double LargeFontSize => SmallFontSize * 1.25;
        public FontWeight LargeFontWeight => SmallFontWeight;
        public FontStyle LargeFontStyle => SmallFontStyle;
        public FontFamily TitleFontFamily => SmallFontFamily;
        public double TitleFontSize => SmallFontSize * 1.75;
        public FontWeight TitleFontWeight => FontWeights.Bold;
        public FontStyle TitleFontStyle => SmallFontStyle;

        public string PlayLabel => Strings.LabelPlayGame;
        public string HighScoresLabel => Strings.LabelHighScores;
        public string HighScoresSupportedLabel => Strings.LabelHighScoresSupportedShort;
        public string HighScoresNotSupportedLabel => Strings.LabelHighScoresNotSupportedShort;
        public string WeeklyLabel => Strings.LabelWeekly;
        public string MonthlyLabel => Strings.LabelMonthly;
        public string YearlyLabel => Strings.LabelYearly;
        public string AllTimeLabel => Strings.LabelAllTime;
        public string AchievementsLabel => Strings.LabelAchievements;
        public string SimilarGamesLabel => Strings.LabelSimilarGames;
        public string RecommendedGamesLabel => Strings.LabelRecommendedGames;
        public string PossiblePortsLabel => Strings.LabelPossiblePorts;
        public string FavoriteLabel => Strings.FieldFavorite;
        public string CompletedLabel => Strings.FieldComplete;

        #endregion

        #region Star rating

        public double StarRatingWidth
        {
            get => starRatingWidth;
            set { starRatingWidth = value; NotifyOfPropertyChange(() => StarRatingWidth); }
        }

        // .5 names the rating being chosen _starRating, .3 starRating: one value.
        private float _starRating
        {
            get => starRating;
            set => starRating = value;
        }

        public void OnDescriptionBorderMouseLeave(object sender, MouseEventArgs args)
        {
            mouseOverStarRatingBorder = false;
            NotifyOfPropertyChange(() => StarRatingBrush);
        }

        #endregion

        #region View parts

        // Parts of the view found by name when it is attached.
        private IInputElement ContentGrid;
        private TextBlock SystemTextBlock;
        private StackPanel AchievementStackPanel;
        private FrameworkElement Wrapper;
        private FrameworkElement _playButton;
        private FrameworkElement _hamburgerButton;

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (view is FrameworkElement element)
            {
                ContentGrid = element.FindName("ContentGrid") as IInputElement ?? element;
                SystemTextBlock = element.FindName("SystemTextBlock") as TextBlock;
                var achievementPanel = element.FindName("AchievementStackPanel") as StackPanel;
                AchievementStackPanel = achievementPanel ?? new StackPanel();
                Wrapper = element.FindName("Wrapper") as FrameworkElement ?? element;
                _playButton = element.FindName("PlayButton") as FrameworkElement;
                _hamburgerButton = element.FindName("HamburgerButton") as FrameworkElement;
                // The stars' width is known once they are laid out.
                if (StarRatingValue > 0 && SystemTextBlock != null)
                    SystemTextBlock.Loaded += (sender, args) => UpdateStarRatingWidth(StarRatingValue / 5f);
                if (achievementPanel != null)
                    Threading.Queue(LoadRetroAchievements);
            }
        }

        /// <summary>Shows the achievements of the game (matched by its RetroAchievements id) that the user's RetroAchievements summary lists.</summary>
        private void LoadRetroAchievements()
        {
            var settings = Root.DataManager.Settings;
            if (isDisposed || string.IsNullOrWhiteSpace(Game?.RetroAchievementsId) || string.IsNullOrWhiteSpace(settings.RetroAchievementsUsername) || string.IsNullOrWhiteSpace(settings.RetroAchievementsApiKey))
                return;
            var summary = RetroAchievementsApi.GetUserSummary(settings.RetroAchievementsUsername, settings.RetroAchievementsApiKey, 5, 10);
            if (summary?.RecentAchievements == null || !summary.RecentAchievements.TryGetValue(Game.RetroAchievementsId, out var achievements) || achievements == null || achievements.Count == 0)
                return;
            m_AchievementsVisibility = Visibility.Visible;
            NotifyOfPropertyChange(() => AchievementsVisibility);
            ShowRetroAchievements(achievements.Values);
        }

        private void SelectAchievementsTab()
        {
            AchievementStackPanel?.BringIntoView();
        }

        #endregion

        #region Loading

        private void LoadExtendedDetails()
        {
            if (isDisposed || Game == null)
                return;
            new DetailsLoader { viewModel = this, game = Game }.LoadExtendedDetails();
        }

        private void InitializeVisuals(Brush background)
        {
            if (isDisposed || Game == null)
                return;
            new DetailsLoader { viewModel = this, game = Game, background = background }.InitializeVisuals();
        }

        #endregion

        #region Suggestions, window, video

        public IEnumerable<GameSuggestion> SimilarGames => m_SimilarGames?.GetSuggestions();

        public IEnumerable<GameSuggestion> RecommendedGames => m_RecommendedGames?.GetSuggestions();

        public IEnumerable<GameSuggestion> PossiblePorts => m_PossiblePorts?.GetSuggestions();

        private ContextMenu GetSuggestedGameContextMenu(GameBase gameBase)
        {
            var handlers = new GameMenuHandlers { game = gameBase as Game };
            var menu = new ContextMenu();
            if (handlers.game == null)
                return menu;
            AddSuggestedGameMenuItem(menu, Strings.LabelPlayGame, handlers.OnPlayClick);
            if (handlers.game.Installed == false && MenuActions.StoreInstallLinks.GetInstallLink(handlers.game.ApplicationPath, handlers.game.GogAppId) != null)
                AddSuggestedGameMenuItem(menu, Strings.LabelInstallEllipsis, handlers.OnInstallClick);
            AddSuggestedGameMenuItem(menu, Strings.LabelEditEllipsis, handlers.OnEditClick);
            AddSuggestedGameMenuItem(menu, Strings.LabelView, handlers.OnViewDetailsClick);
            return menu;
        }

        private static void AddSuggestedGameMenuItem(ContextMenu menu, string header, RoutedEventHandler onClick)
        {
            var item = new MenuItem { Header = header };
            item.Click += onClick;
            menu.Items.Add(item);
        }

        private void ShowSuggestedGame(Game suggestedGame)
        {
            new DetailsWindowLauncher { game = suggestedGame }.QueueDetailsWindow();
        }

        /// <summary>The details were in their own window; that window is gone now.</summary>
        public void UnregisterWindow()
        {
            m_IsWindowClosed = null;
            IsInWindow = false;
        }

        public void PauseVideo()
        {
            VideoControl.PauseOrResumeVideo();
        }

        private string videoFilePath => m_VideoPath;

        protected override void Dispose(bool disposing)
        {
            isDisposed = true;
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>A manual of the game (its own or an additional application's), listed under the details.</summary>
        public class GameDocument
        {
            public GameDocument(Game game)
            {
                Game = game;
                Path = FileHelper.GetFullPath(game.GetManualPath(), null);
                Title = System.IO.Path.GetFileNameWithoutExtension(Path);
            }

            public GameDocument(Game game, AdditionalApplication additionalApplication)
            {
                Game = game;
                Title = additionalApplication.Name;
                Path = FileHelper.GetFullPath(additionalApplication.ApplicationPath, null);
            }

            public Game Game { get; }

            public string Title { get; }

            public string Path { get; }

            public void Open()
            {
                if (!string.IsNullOrWhiteSpace(Path) && System.IO.File.Exists(Path))
                    Process.Start(new ProcessStartInfo(Path) { UseShellExecute = true });
            }
        }
    }
}
