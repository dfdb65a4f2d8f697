/*
 * Backs a dialog that lists the MAME high scores of one gamer tag, with three more tabs for top
 * players, trending games and most popular games. The constructor sets all status labels to the
 * loading text and queues only the high-score download; the other three lists are fetched the
 * first time their tab is selected while their property is still null. Each download is queued
 * through Threading.Queue, runs under its own lock and carries a fresh Guid, so a result is
 * dropped when a newer request for the same list has replaced that Guid. A single click on a row
 * closes this window and opens either another player dialog or a game leaderboard dialog.
 */
#region Using Directives

using Caliburn.Micro;
using System;
using System.Globalization;
using Unbroken.ValtaLor.Properties;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Cloud;
using System.Windows;

#endregion

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class MamePlayerViewModel : ViewModelBase
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MamePlayerViewModel" /> class.
        /// </summary>
        public MamePlayerViewModel(string gamerTag)
        {
            // The locks are created here because readonly fields can only be set in the
            // constructor or an initializer. Each lock covers one list, so two queued fetches of
            // the same list run one after the other.
            HighScoresLock = new object();
            MostPopularLock = new object();
            TrendingGamesLock = new object();
            TopPlayersLock = new object();

            // Puts the gamer tag into the localized title pattern, using the current culture.
            Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelPlayerHighScores, gamerTag);

            // m_SelectedTabIndex already starts at 0, so the setter returns early and starts no
            // download. Tab 0 is filled by the high-score download queued below.
            this.SelectedTabIndex = 0;

            // On success each label is cleared to empty; on failure it is replaced with that
            // list's error text.
            this.HighScoresStatusLabel = MostPopularStatusLabel = TrendingGamesStatusLabel = TopPlayersStatusLabel = Strings.LabelAchievementsLoading;
            DownloadMameHighScores(gamerTag);
        }

        #endregion

        #region Properties

        public string Title { get; }

        public string HighScoresLabel
        {
            get { return Strings.LabelHighScores; }
        }

        public string CloseLabel
        {
            get { return Strings.LabelCloseBare; }
        }

        public string MostPopularGamesLabel
        {
            get { return Strings.LabelMostPopularGames; }
        }

        public string TrendingGamesLabel
        {
            get { return Strings.LabelTrendingGames; }
        }

        public string TopPlayersLabel
        {
            get { return Strings.LabelTopPlayers; }
        }

        private int m_SelectedTabIndex = 0;

        /// <summary>
        /// Index 1 is top players, 2 is trending and 3 is most popular. A download starts only
        /// while that property is null. After a success the data is kept, so selecting 2, then 0,
        /// then 2 again fetches once. A failed fetch leaves the property null, so the next visit to
        /// that tab tries again.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return m_SelectedTabIndex; }
            set
            {
                // Returning on an unchanged value avoids a second change notification and a second
                // download for the same tab.
                if (m_SelectedTabIndex == value)
                {
                    return;
                }

                m_SelectedTabIndex = value;
                NotifyOfPropertyChange(() => SelectedTabIndex);

                if (this.SelectedTabIndex == 1 && MameTopPlayers == null)
                {
                    DownloadTopPlayersAsync();
                }
                else if (this.SelectedTabIndex == 2 && MameTrending == null)
                {
                    DownloadTrendingAsync();
                }
                else if (this.SelectedTabIndex == 3 && MameMostPopular == null)
                {
                    DownloadMostPopularAsync();
                }
            }
        }

        private string m_HighScoresStatusLabel;

        public string HighScoresStatusLabel
        {
            get { return this.m_HighScoresStatusLabel; }
            set
            {
                if (value == this.m_HighScoresStatusLabel)
                {
                    return;
                }
                this.m_HighScoresStatusLabel = value;
                this.NotifyOfPropertyChange(() => this.HighScoresStatusLabel);
            }
        }

        private string m_MostPopularStatusLabel;

        public string MostPopularStatusLabel
        {
            get { return this.m_MostPopularStatusLabel; }
            set
            {
                if (value != this.m_MostPopularStatusLabel)
                {
                    this.m_MostPopularStatusLabel = value;
                    this.NotifyOfPropertyChange(() => this.MostPopularStatusLabel);
                }
            }
        }

        private string m_TrendingGamesStatusLabel;

        public string TrendingGamesStatusLabel
        {
            get { return this.m_TrendingGamesStatusLabel; }
            set
            {
                if (value != this.m_TrendingGamesStatusLabel)
                {
                    this.m_TrendingGamesStatusLabel = value;
                    this.NotifyOfPropertyChange(() => this.TrendingGamesStatusLabel);
                }
            }
        }

        private string m_TopPlayersStatusLabel;

        public string TopPlayersStatusLabel
        {
            get { return this.m_TopPlayersStatusLabel; }
            set
            {
                if (value == this.m_TopPlayersStatusLabel)
                {
                    return;
                }
                this.m_TopPlayersStatusLabel = value;
                this.NotifyOfPropertyChange(() => this.TopPlayersStatusLabel);
            }
        }

        private object m_HighScores;

        /// <summary>
        /// Holds whatever GamesDatabase returned, read through dynamic. It stays null until a
        /// download succeeds. The setter has no equality check, so every assignment raises a change
        /// notification.
        /// </summary>
        public object MameHighScores
        {
            get { return this.m_HighScores; }
            set
            {
                this.m_HighScores = value;
                this.NotifyOfPropertyChange(() => this.MameHighScores);
            }
        }

        private object _MostPopular;

        public object MameMostPopular
        {
            get { return this._MostPopular; }
            set
            {
                this._MostPopular = value;
                this.NotifyOfPropertyChange(() => this.MameMostPopular);
            }
        }

        private object m_Trending;

        public object MameTrending
        {
            get { return this.m_Trending; }
            set
            {
                this.m_Trending = value;
                this.NotifyOfPropertyChange(() => this.MameTrending);
            }
        }

        private object m_TopPlayers;

        public object MameTopPlayers
        {
            get { return this.m_TopPlayers; }
            set
            {
                this.m_TopPlayers = value;
                this.NotifyOfPropertyChange(() => this.MameTopPlayers);
            }
        }

        #endregion

        #region Methods

        #region Event Handlers

        /// <summary>
        /// Only a click count of exactly 1 is handled; a double click (count 2) returns at once.
        /// </summary>
        public void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount != 1)
            {
                return;
            }

            FrameworkElement obj = e.Source as FrameworkElement;
            // The row item is the clicked element's DataContext. It is typed dynamic, so its
            // members are resolved at run time.
            dynamic lvi = obj == null ? (object)null : (object)obj.DataContext;

            if (lvi != null)
            {
                // GetProperty returns null when the item's type has no RomFile property, and ?.
                // turns that into a null name rather than an exception. Rows without a rom name
                // are treated as player rows.
                string romName = lvi.GetType().GetProperty("RomFile")?.GetValue(lvi, null);

                if (string.IsNullOrWhiteSpace(romName))
                {
                    // GamerTag is used when it is non-null; otherwise the item's Name is used.
                    string gamerName = lvi.GamerTag ?? lvi.Name;
                    if (!string.IsNullOrWhiteSpace(gamerName))
                    {
                        // Keeps the text from the first double space onward and trims it. For
                        // example, "12  Alice - 5000" becomes "Alice - 5000".
                        if (gamerName.Contains("  "))
                        {
                            gamerName = gamerName.Substring(gamerName.IndexOf("  ", StringComparison.OrdinalIgnoreCase)).Trim();
                        }
                        // Cuts at the last " - " and trims, so "Alice - 5000" becomes "Alice". A
                        // name without " - " is left as it is.
                        if (gamerName.Contains(" - "))
                        {
                            int index = gamerName.LastIndexOf(" - ", StringComparison.OrdinalIgnoreCase);
                            gamerName = gamerName.Substring(0, index).Trim();
                        }

                        // Through the dispatcher at Input priority, this asks for the current
                        // dialog's window to be closed before the nested dialog is opened.
                        Threading.Invoke(() => this.PreventMainWindowFromMinimizing(), System.Windows.Threading.DispatcherPriority.Input);

                        var windowManager = new WindowManager();
                        // The new view model starts its own high-score download for the extracted
                        // name in its constructor.
                        windowManager.ShowDialog(new MamePlayerViewModel(gamerName));
                    }
                }
                else
                {
                    // Version and Title are read by reflection in the same way as RomFile, so
                    // either is null when the row type lacks it. Both are passed on with the rom
                    // name.
                    string version = lvi.GetType().GetProperty("Version")?.GetValue(lvi, null);
                    string gameName = lvi.GetType().GetProperty("Title")?.GetValue(lvi, null);

                    Threading.Invoke(() => this.PreventMainWindowFromMinimizing(), System.Windows.Threading.DispatcherPriority.Input);

                    var windowManager = new WindowManager();
                    windowManager.ShowDialog(new MameGameLeaderboardsViewModel(romName, gameName, version));
                }
            }
        }

        #endregion

        #region Downloads

        private readonly object HighScoresLock;

        /// <summary>
        /// This field holds the token of the most recent high-score request. Queued work compares
        /// its captured copy against this field to detect that it has been superseded.
        /// </summary>
        private Guid currentHighScoresDownloadGuid;

        private void DownloadMameHighScores(string v)
        {
            // A new Guid is stored before the work is queued, so any earlier queued fetch for this
            // list sees a mismatch and discards its result.
            Guid downloadGuid = Guid.NewGuid();
            currentHighScoresDownloadGuid = downloadGuid;
            Threading.Queue(
                () =>
                {
                    lock (HighScoresLock)
                    {
                        // The fetch runs inside the lock, so a second queued high-score request
                        // waits until this one has finished.
                        dynamic highScores = GamesDatabase.DownloadMameHighScoresForGamerTag(v);

                        // A newer request may have started while this fetch was running; in that
                        // case the result is thrown away and neither the label nor the data is
                        // touched.
                        if (this.currentHighScoresDownloadGuid != downloadGuid)
                        {
                            return;
                        }

                        // Both null and an empty result (Count of zero or less) count as failure.
                        // The error text is shown and the list stays null.
                        if (highScores == null || highScores.Count <= 0)
                        {
                            this.HighScoresStatusLabel = Strings.ErrorCouldNotDownloadHighScores;
                            return;
                        }

                        if (this.currentHighScoresDownloadGuid != downloadGuid)
                        {
                            return;
                        }

                        // The label is cleared before the data is assigned, which lets the view
                        // hide its loading or error text.
                        this.HighScoresStatusLabel = string.Empty;
                        this.MameHighScores = highScores;
                    }
                });
        }

        private readonly object MostPopularLock;

        private Guid currentMostPopularDownloadGuid;

        /// <summary>
        /// Follows the same token-and-lock pattern as the high-score download, but for the most
        /// popular games, with no parameter.
        /// </summary>
        private void DownloadMostPopularAsync()
        {
            Guid downloadGuid = Guid.NewGuid();
            currentMostPopularDownloadGuid = downloadGuid;
            Threading.Queue(
                () =>
                {
                    lock (MostPopularLock)
                    {
                        dynamic platformsWithMostPopularGames = GamesDatabase.DownloadMameMostPopularGames();
                        if (this.currentMostPopularDownloadGuid != downloadGuid)
                        {
                            return;
                        }

                        if (platformsWithMostPopularGames == null || platformsWithMostPopularGames.Count <= 0)
                        {
                            this.MostPopularStatusLabel = Strings.ErrorMostPopularNotDownloaded;
                            return;
                        }

                        // The data is stored only while this request is still the latest one.
                        if (this.currentMostPopularDownloadGuid == downloadGuid)
                        {
                            this.MostPopularStatusLabel = string.Empty;
                            MameMostPopular = platformsWithMostPopularGames;
                        }
                    }
                });
        }

        private readonly object TrendingGamesLock;

        private Guid currentTrendingDownloadGuid;

        /// <summary>
        /// Uses the same pattern as the other downloads; its result fills the trending tab (index
        /// 2).
        /// </summary>
        private void DownloadTrendingAsync()
        {
            Guid downloadGuid = Guid.NewGuid();
            currentTrendingDownloadGuid = downloadGuid;
            Threading.Queue(
                () =>
                {
                    lock (TrendingGamesLock)
                    {
                        dynamic platformsWithTrendingGames = GamesDatabase.DownloadMameTrendingGames();

                        if (this.currentTrendingDownloadGuid != downloadGuid)
                        {
                            return;
                        }

                        if (platformsWithTrendingGames == null || platformsWithTrendingGames.Count <= 0)
                        {
                            this.TrendingGamesStatusLabel = Strings.ErrorTrendingGamesNotDownloaded;
                            return;
                        }

                        if (this.currentTrendingDownloadGuid != downloadGuid)
                        {
                            return;
                        }

                        this.TrendingGamesStatusLabel = string.Empty;
                        this.MameTrending = platformsWithTrendingGames;
                    }
                });
        }

        private readonly object TopPlayersLock;

        private Guid currentTopPlayersDownloadGuid;

        /// <summary>
        /// Uses the same pattern as the other downloads; its result fills the top players tab
        /// (index 1).
        /// </summary>
        private void DownloadTopPlayersAsync()
        {
            Guid downloadGuid = Guid.NewGuid();
            currentTopPlayersDownloadGuid = downloadGuid;
            Threading.Queue(
                () =>
                {
                    lock (TopPlayersLock)
                    {
                        // The top players list is fetched without a gamer tag, so every dialog
                        // instance requests the same list.
                        dynamic topPlayers = GamesDatabase.DownloadMameTopPlayers();

                        if (this.currentTopPlayersDownloadGuid != downloadGuid)
                        {
                            return;
                        }

                        if (topPlayers == null || topPlayers.Count <= 0)
                        {
                            this.TopPlayersStatusLabel = Strings.ErrorTopPlayersNotDownloaded;
                            return;
                        }

                        if (this.currentTopPlayersDownloadGuid != downloadGuid)
                        {
                            return;
                        }

                        this.TopPlayersStatusLabel = string.Empty;
                        this.MameTopPlayers = topPlayers;
                    }
                });
        }

        #endregion

        #endregion

        #region Error Mitigation

        /// <summary>
        /// The base implementation runs first. After it, if the view is a ThemedWindow, its
        /// minimize and maximize controls are collapsed.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            if (this.View is ThemedWindow window)
            {
                window.MinMaxVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes this view model's own window when its view is a Window; if the view is anything
        /// else, it does nothing. OnMouseLeftButtonDown calls it before opening a nested dialog.
        /// </summary>
        private void PreventMainWindowFromMinimizing()
        {
            if (this.View is System.Windows.Window window)
            {
                window.Close();
            }
        }

        #endregion
    }
}
