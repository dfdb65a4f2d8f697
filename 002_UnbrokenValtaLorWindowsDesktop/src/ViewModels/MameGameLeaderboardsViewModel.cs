/*
 * Shows community high-score leaderboards for a MAME game and offers game and player drill-down. A
 * constructor builds one version entry per distinct ROM file name. Selecting a version clears the
 * four time-range leaderboards and queues their downloads. The most-popular, trending and
 * top-players lists load only when their tab is first selected. Each download stamps a fresh
 * request Guid and is discarded if a newer request has replaced it, and a per-category lock makes
 * downloads of the same category run one at a time.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Integrations.MAME;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// View model for a dialog window; the view binds to the dynamic list properties, their
    /// matching status labels and the version list.
    /// </summary>
    public class MameGameLeaderboardsViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing stores for the dynamic properties below. Null means nothing has been loaded yet,
        /// which is what the tab-index setter checks before starting a lazy download.
        /// </summary>
        object _mameLeaderboard;

        object _mameLeaderboardYearly;

        object _mameLeaderboardMonthly;

        object _mameLeaderboardWeekly;

        object _mameMostPopular;

        object _mameTrending;

        object _mameTopPlayers;

        /// <summary>
        /// One lock per category, so two downloads for the same list run one after another while
        /// different lists do not wait on each other.
        /// </summary>
        readonly object _allTimeLock = new object(), _yearlyLock = new object(), _monthlyLock = new object(), _weeklyLock = new object(), _mostPopularLock = new object(), _trendingLock = new object(), _topPlayersLock = new object();

        /// <summary>
        /// One entry per distinct ROM file name; the first entry becomes the initial selection.
        /// </summary>
        readonly BindableCollection<MameGameLeaderboardVersionViewModel> _versions = new BindableCollection<MameGameLeaderboardVersionViewModel>();

        readonly string _title;

        /// <summary>
        /// Builds a single-version dialog from a bare ROM name, as used when a game row is clicked
        /// in another leaderboard. When gameVersion is blank, the label shows the ROM name instead,
        /// e.g. ROM "abc" with no version formats "abc" into LabelDefaultVersion.
        /// </summary>
        public MameGameLeaderboardsViewModel(string romFile, string gameTitle, string gameVersion)
        {
            _title = string.Format(CultureInfo.CurrentCulture, Strings.LabelGameCommunityLeaderboards, gameTitle);

            // Zero equals the field's default, so the setter returns at once and no lazy list is
            // loaded.
            SelectedTabIndex = 0;

            var loading = Strings.LabelAchievementsLoading;
            WeeklyStatusLabel = MonthlyStatusLabel = YearlyStatusLabel = AllTimeStatusLabel = MostPopularStatusLabel = TrendingGamesStatusLabel = TopPlayersStatusLabel = loading;

            // The support flag is stored on the version entry and also picks the short supported
            // or not-supported text in its label.
            var highScoresSupportedInCli = MameHighScores.CheckIfSupported(romFile);
            Versions.Add(new(
                string.Format(CultureInfo.CurrentCulture, Strings.LabelDefaultVersion, !string.IsNullOrWhiteSpace(gameVersion) ? gameVersion : romFile, highScoresSupportedInCli ? Strings.LabelHighScoresSupportedShort : Strings.LabelHighScoresNotSupportedShort),
                romFile,
                highScoresSupportedInCli
            ));

            // Assigning the selection is what queues the all-time, yearly, monthly and weekly
            // downloads; with an empty list it stays null and nothing loads.
            SelectedVersion = Versions.FirstOrDefault();
        }


        /// <summary>
        /// Builds the version list from a library game: its main application first, then qualifying
        /// additional applications.
        /// </summary>
        public MameGameLeaderboardsViewModel(IGame game, int selectedTabIndex = 0)
        {
            _title = string.Format(CultureInfo.CurrentCulture, Strings.LabelGameCommunityLeaderboards, game.Title);

            // If selectedTabIndex is 4, 5 or 6, the setter starts that list's download right away,
            // because its property is still null at this point.
            SelectedTabIndex = selectedTabIndex;

            var loading = Strings.LabelAchievementsLoading;
            WeeklyStatusLabel = MonthlyStatusLabel = YearlyStatusLabel = AllTimeStatusLabel = MostPopularStatusLabel = TrendingGamesStatusLabel = TopPlayersStatusLabel = loading;

            // ROM names already added, used to drop additional applications that point at the same
            // ROM as an earlier entry.
            var addedApps = new List<string>();
            if (!string.IsNullOrWhiteSpace(game.ApplicationPath))
            {
                // Only the file name without extension is kept, so "roms/abc.zip" becomes "abc",
                // which is the key used for high-score support and downloads.
                var romFile = Path.GetFileNameWithoutExtension(game.ApplicationPath);
                var highScoresSupportedInCli = MameHighScores.CheckIfSupported(romFile);
                Versions.Add(new(
                    string.Format(CultureInfo.CurrentCulture, Strings.LabelDefaultVersion, !string.IsNullOrWhiteSpace(game.Version) ? game.Version : romFile, highScoresSupportedInCli ? Strings.LabelHighScoresSupportedShort : Strings.LabelHighScoresNotSupportedShort),
                    romFile,
                    highScoresSupportedInCli
                ));
                addedApps.Add(romFile);
            }

            // Keeps only additional applications that run through an emulator with a non-blank
            // emulator id and are not set to auto-run before or after the main game.
            foreach (var addApp in game.GetAllAdditionalApplications().Where(ad => !ad.AutoRunAfter && !ad.AutoRunBefore && ad.UseEmulator && !string.IsNullOrWhiteSpace(ad.EmulatorId)))
            {
                var romFile = Path.GetFileNameWithoutExtension(addApp.ApplicationPath);
                // Different archive extensions of the same ROM name collapse to one entry, e.g.
                // "abc.zip" and "abc.7z" both give "abc".
                if (!addedApps.Contains(romFile))
                {
                    var highScoresSupportedInCli = MameHighScores.CheckIfSupported(romFile);
                    Versions.Add(new(
                        string.Format(CultureInfo.CurrentCulture, Strings.LabelValueVersion, string.IsNullOrWhiteSpace(addApp.Version) ? romFile : addApp.Version, highScoresSupportedInCli ? Strings.LabelHighScoresSupportedShort : Strings.LabelHighScoresNotSupportedShort),
                        romFile,
                        highScoresSupportedInCli
                    ));
                    addedApps.Add(romFile);
                }
            }

            // Triggers the time-range downloads for the first entry, which is the main application
            // when it has a path.
            SelectedVersion = Versions.FirstOrDefault();
        }

        public string Title => _title;
        public BindableCollection<MameGameLeaderboardVersionViewModel> Versions => _versions;

        public string WeeklyLabel => Strings.LabelWeekly;
        public string MonthlyLabel => Strings.LabelMonthly;
        public string YearlyLabel => Strings.LabelYearly;
        public string AllTimeLabel => Strings.LabelAllTime;
        public string CloseLabel => Strings.LabelCloseBare;
        public string MostPopularGamesLabel => Strings.LabelMostPopularGames;
        public string TrendingGamesLabel => Strings.LabelTrendingGames;
        public string TopPlayersLabel => Strings.LabelTopPlayers;

        /// <summary>
        /// Changing tabs lazily loads three of the lists: index 4 loads top players, 5 trending
        /// games and 6 most popular games. Indices below 4 only change the selection.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex; set
            {
                if (_selectedTabIndex == value)
                    return;

                _selectedTabIndex = value;

                NotifyOfPropertyChange(() => SelectedTabIndex);

                // The null check prevents re-downloading a list already shown. A failed or empty
                // download leaves the property null, so returning to that tab tries again.
                if (value == 4 && MameTopPlayers == null)
                {
                    LoadTopPlayers();
                }
                else if (value == 5 && MameTrending == null)
                {
                    LoadTrendingGames();
                }
                else if (value == 6 && MameMostPopular == null)
                {
                    LoadMostPopularGames();
                }
            }
        }
        int _selectedTabIndex;

        /// <summary>
        /// Each status label holds the loading text, an error text, or an empty string once data
        /// has arrived; the setters skip notification when the value is unchanged.
        /// </summary>
        public string WeeklyStatusLabel
        {
            get => _weeklyStatusLabel; set
            {
                if (value == _weeklyStatusLabel)
                    return;

                _weeklyStatusLabel = value;
                NotifyOfPropertyChange(() => WeeklyStatusLabel);
            }
        }
        string _weeklyStatusLabel;

        public string MonthlyStatusLabel
        {
            get => _monthlyStatusLabel; set
            {
                if (value == _monthlyStatusLabel)
                    return;

                _monthlyStatusLabel = value;
                NotifyOfPropertyChange(() => MonthlyStatusLabel);
            }
        }
        string _monthlyStatusLabel;

        public string YearlyStatusLabel
        {
            get => _yearlyStatusLabel; set
            {
                if (value == _yearlyStatusLabel)
                    return;

                _yearlyStatusLabel = value;
                NotifyOfPropertyChange(() => YearlyStatusLabel);
            }
        }
        string _yearlyStatusLabel;

        public string AllTimeStatusLabel
        {
            get => _allTimeStatusLabel; set
            {
                if (value == _allTimeStatusLabel)
                    return;

                _allTimeStatusLabel = value;
                NotifyOfPropertyChange(() => AllTimeStatusLabel);
            }
        }
        string _allTimeStatusLabel;

        public string MostPopularStatusLabel
        {
            get => _mostPopularStatusLabel; set
            {
                if (value == _mostPopularStatusLabel)
                    return;

                _mostPopularStatusLabel = value;
                NotifyOfPropertyChange(() => MostPopularStatusLabel);
            }
        }
        string _mostPopularStatusLabel;

        public string TrendingGamesStatusLabel
        {
            get => _trendingGamesStatusLabel; set
            {
                if (value == _trendingGamesStatusLabel)
                    return;

                _trendingGamesStatusLabel = value;
                NotifyOfPropertyChange(() => TrendingGamesStatusLabel);
            }
        }
        string _trendingGamesStatusLabel;

        public string TopPlayersStatusLabel
        {
            get => _topPlayersStatusLabel; set
            {
                if (value == _topPlayersStatusLabel)
                    return;

                _topPlayersStatusLabel = value;
                NotifyOfPropertyChange(() => TopPlayersStatusLabel);
            }
        }
        string _topPlayersStatusLabel;



        /// <summary>
        /// Changing the version resets the four time-range leaderboards and reloads them for the
        /// new ROM. Re-selecting the same entry does nothing.
        /// </summary>
        public MameGameLeaderboardVersionViewModel SelectedVersion
        {
            get => _selectedVersion; set
            {
                var newValue = value;
                if (_selectedVersion == newValue)
                    return;

                _selectedVersion = newValue;
                NotifyOfPropertyChange(() => SelectedVersion);

                // Cleared first so the view does not show the previous version's scores while the
                // new ones load.
                MameLeaderboard = MameLeaderboardWeekly = MameLeaderboardMonthly = MameLeaderboardYearly = null;

                if (newValue != null)
                {

                    // Only the four time-range labels are reset; the game and player lists do not
                    // depend on the version.
                    WeeklyStatusLabel = MonthlyStatusLabel = YearlyStatusLabel = AllTimeStatusLabel = Strings.LabelAchievementsLoading;

                    // newValue is captured, so the queued loads use this selection's ROM even if
                    // the selection changes before they run. Each Load method then stamps its own
                    // request id.
                    Threading.Queue(() =>
                    {
                        LoadAllTimeLeaderboard(newValue.RomFile);
                        LoadYearlyLeaderboard(newValue.RomFile);
                        LoadMonthlyLeaderboard(newValue.RomFile);
                        LoadWeeklyLeaderboard(newValue.RomFile);
                    });
                }
            }
        }
        MameGameLeaderboardVersionViewModel _selectedVersion;

        /// <summary>
        /// Unlike the status labels, these setters notify on every assignment, even when the value
        /// is unchanged or null.
        /// </summary>
        public dynamic MameLeaderboard
        {
            get => _mameLeaderboard; set
            {
                _mameLeaderboard = value;
                NotifyOfPropertyChange(() => MameLeaderboard);
            }
        }

        public dynamic MameLeaderboardYearly
        {
            get => _mameLeaderboardYearly; set
            {
                _mameLeaderboardYearly = value;
                NotifyOfPropertyChange(() => MameLeaderboardYearly);
            }
        }

        public dynamic MameLeaderboardMonthly
        {
            get => _mameLeaderboardMonthly; set
            {
                _mameLeaderboardMonthly = value;
                NotifyOfPropertyChange(() => MameLeaderboardMonthly);
            }
        }

        public dynamic MameLeaderboardWeekly
        {
            get => _mameLeaderboardWeekly; set
            {
                _mameLeaderboardWeekly = value;
                NotifyOfPropertyChange(() => MameLeaderboardWeekly);
            }
        }

        public dynamic MameMostPopular
        {
            get => _mameMostPopular; set
            {
                _mameMostPopular = value;
                NotifyOfPropertyChange(() => MameMostPopular);
            }
        }

        public dynamic MameTrending
        {
            get => _mameTrending; set
            {
                _mameTrending = value;
                NotifyOfPropertyChange(() => MameTrending);
            }
        }

        public dynamic MameTopPlayers
        {
            get => _mameTopPlayers; set
            {
                _mameTopPlayers = value;
                NotifyOfPropertyChange(() => MameTopPlayers);
            }
        }

        /// <summary>
        /// Drill-down on a single click: a row with a RomFile opens a new leaderboard dialog for
        /// that game, otherwise a row with a player name opens the player dialog. Double and
        /// further clicks are ignored.
        /// </summary>
        public void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount != 1)
                return;

            // The clicked element's DataContext is the bound row object; clicks outside a row have
            // no data context and stop here.
            dynamic source = (e.Source as FrameworkElement)?.DataContext;
            if (source == null)
                return;

            // Properties are read by reflection, so any row type with a RomFile property works. A
            // missing property yields null and falls through to the player check.
            string romFile = source.GetType().GetProperty("RomFile")?.GetValue(source, null);
            if (!string.IsNullOrWhiteSpace(romFile))
            {
                string version = source.GetType().GetProperty("Version")?.GetValue(source, null);
                string title = source.GetType().GetProperty("Title")?.GetValue(source, null);

                // The close is queued at input priority before the new modal dialog opens, so this
                // window goes away rather than staying behind it.
                Threading.Invoke(CloseWindow, DispatcherPriority.Input);
                new WindowManager().ShowDialog(new MameGameLeaderboardsViewModel(romFile, title, version));
                return;
            }

            // GamerTag is preferred; Name is used only when GamerTag is missing or null.
            string playerName = source.GetType().GetProperty("GamerTag")?.GetValue(source, null) ?? source.GetType().GetProperty("Name")?.GetValue(source, null);

            if (!string.IsNullOrWhiteSpace(playerName))
            {
                // Strips a leading prefix up to the first double space, then a trailing " - "
                // suffix. For example, "100  AAA - x" becomes "AAA - x" and then "AAA".
                if (playerName.Contains("  "))
                    playerName = playerName.Substring(playerName.IndexOf("  ", StringComparison.OrdinalIgnoreCase)).Trim();
                if (playerName.Contains(" - "))
                {
                    var index = playerName.LastIndexOf(" - ", StringComparison.OrdinalIgnoreCase);
                    playerName = playerName.Substring(0, index).Trim();
                }

                Threading.Invoke(CloseView, DispatcherPriority.Input);
                new WindowManager().ShowDialog(new MamePlayerViewModel(playerName));
                return;
            }
        }

        /// <summary>
        /// Latest request id per category. A queued download compares its own id with these after
        /// it finishes and drops its result when a newer request has replaced it.
        /// </summary>
        Guid _allTimeRequestId;

        Guid _yearlyRequestId;

        Guid _monthlyRequestId;

        Guid _weeklyRequestId;

        Guid _mostPopularRequestId;

        Guid _trendingRequestId;

        Guid _topPlayersRequestId;

        /// <summary>
        /// Queues the all-time download for romFile. A null or empty result shows the no-scores
        /// message; otherwise the label is cleared and the list is published.
        /// </summary>
        private void LoadAllTimeLeaderboard(string romFile)
        {
            var requestId = Guid.NewGuid();
            _allTimeRequestId = requestId;

            Threading.Queue(() =>
            {
                lock (_allTimeLock)
                {
                    var leaderboard = GamesDatabase.DownloadMameGameLeaderboard(romFile);
                    // The download can be slow; by the time it returns, a newer version selection
                    // may own this category, so the stale result must not overwrite the newer one.
                    if (_allTimeRequestId != requestId)
                        return;

                    // Null and zero-count results are treated the same, and the property stays
                    // null.
                    if (leaderboard == null || leaderboard.Count <= 0)
                    {
                        AllTimeStatusLabel = Strings.ErrorNoCommunityHighScoresFound;
                        return;
                    }

                    if (_allTimeRequestId != requestId)
                        return;

                    AllTimeStatusLabel = string.Empty;
                    MameLeaderboard = leaderboard;
                }
            });
        }

        /// <summary>
        /// Same flow as the all-time loader, using the yearly download, lock and request id.
        /// </summary>
        private void LoadYearlyLeaderboard(string romFile)
        {
            var requestId = Guid.NewGuid();
            _yearlyRequestId = requestId;

            Threading.Queue(() =>
            {
                lock (_yearlyLock)
                {
                    var leaderboard = GamesDatabase.DownloadMameGameLeaderboardYearly(romFile);
                    if (_yearlyRequestId != requestId)
                        return;

                    if (leaderboard == null || leaderboard.Count <= 0)
                    {
                        YearlyStatusLabel = Strings.ErrorNoCommunityHighScoresFound;
                        return;
                    }

                    if (_yearlyRequestId != requestId)
                        return;

                    YearlyStatusLabel = string.Empty;
                    MameLeaderboardYearly = leaderboard;
                }
            });
        }

        /// <summary>
        /// Same flow as the all-time loader, using the monthly download, lock and request id.
        /// </summary>
        private void LoadMonthlyLeaderboard(string romFile)
        {
            var requestId = Guid.NewGuid();
            _monthlyRequestId = requestId;

            Threading.Queue(() =>
            {
                lock (_monthlyLock)
                {
                    var leaderboard = GamesDatabase.DownloadMameGameLeaderboardMonthly(romFile);
                    if (_monthlyRequestId != requestId)
                        return;

                    if (leaderboard == null || leaderboard.Count <= 0)
                    {
                        MonthlyStatusLabel = Strings.ErrorNoCommunityHighScoresFound;
                        return;
                    }

                    if (_monthlyRequestId != requestId)
                        return;

                    MonthlyStatusLabel = string.Empty;
                    MameLeaderboardMonthly = leaderboard;
                }
            });
        }

        /// <summary>
        /// Same outcome as the other time-range loaders with the branches inverted: a non-empty
        /// list is published and returns early, and anything else falls through to the no-scores
        /// message.
        /// </summary>
        private void LoadWeeklyLeaderboard(string romFile)
        {
            var requestId = Guid.NewGuid();
            _weeklyRequestId = requestId;

            Threading.Queue(() =>
            {
                lock (_weeklyLock)
                {
                    var leaderboard = GamesDatabase.DownloadMameGameLeaderboardWeekly(romFile);
                    if (_weeklyRequestId != requestId)
                        return;

                    if (leaderboard != null && leaderboard.Count > 0)
                    {
                        if (_weeklyRequestId != requestId)
                            return;

                        WeeklyStatusLabel = string.Empty;
                        MameLeaderboardWeekly = leaderboard;
                        return;
                    }

                    WeeklyStatusLabel = Strings.ErrorNoCommunityHighScoresFound;
                }
            });
        }

        /// <summary>
        /// Loads the game-independent most-popular list; it takes no ROM, so version changes never
        /// reload it.
        /// </summary>
        private void LoadMostPopularGames()
        {
            var requestId = Guid.NewGuid();
            _mostPopularRequestId = requestId;

            Threading.Queue(() =>
            {
                lock (_mostPopularLock)
                {
                    var games = GamesDatabase.DownloadMameMostPopularGames();
                    if (_mostPopularRequestId != requestId)
                        return;

                    if (games == null || games.Count <= 0)
                    {
                        MostPopularStatusLabel = Strings.ErrorMostPopularNotDownloaded;
                        return;
                    }

                    if (_mostPopularRequestId != requestId)
                        return;

                    MostPopularStatusLabel = string.Empty;
                    MameMostPopular = games;
                }
            });
        }

        /// <summary>
        /// Loads the game-independent trending list, called only from the tab-index setter.
        /// </summary>
        private void LoadTrendingGames()
        {
            var requestId = Guid.NewGuid();
            _trendingRequestId = requestId;

            Threading.Queue(() =>
            {
                lock (_trendingLock)
                {
                    var games = GamesDatabase.DownloadMameTrendingGames();
                    if (_trendingRequestId != requestId)
                        return;

                    if (games == null || games.Count <= 0)
                    {
                        TrendingGamesStatusLabel = Strings.ErrorTrendingGamesNotDownloaded;
                        return;
                    }

                    if (_trendingRequestId != requestId)
                        return;

                    TrendingGamesStatusLabel = string.Empty;
                    MameTrending = games;
                }
            });
        }

        /// <summary>
        /// Loads the game-independent top-players list, called only from the tab-index setter.
        /// </summary>
        private void LoadTopPlayers()
        {
            var requestId = Guid.NewGuid();
            _topPlayersRequestId = requestId;

            Threading.Queue(() =>
            {
                lock (_topPlayersLock)
                {
                    var players = GamesDatabase.DownloadMameTopPlayers();
                    if (_topPlayersRequestId != requestId)
                        return;

                    if (players == null || players.Count <= 0)
                    {
                        TopPlayersStatusLabel = Strings.ErrorTopPlayersNotDownloaded;
                        return;
                    }

                    if (_topPlayersRequestId != requestId)
                        return;

                    TopPlayersStatusLabel = string.Empty;
                    MameTopPlayers = players;
                }
            });
        }

        /// <summary>
        /// After Caliburn attaches the view, a themed window has its minimize and maximize controls
        /// hidden.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            if (View is ThemedWindow window)
                window.MinMaxVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Used by the game drill-down path; does nothing if the view is not a Window.
        /// </summary>
        void CloseWindow()
        {
            if (View is Window window)
                window.Close();
        }

        /// <summary>
        /// Same effect as CloseWindow; used by the player drill-down path.
        /// </summary>
        void CloseView()
        {
            (View as Window)?.Close();
        }
    }
}
