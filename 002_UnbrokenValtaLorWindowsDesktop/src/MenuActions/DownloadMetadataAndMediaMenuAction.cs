/*
 * Collects the games whose metadata and media should be downloaded, flags which storefronts those
 * games come from, and can lead the user through a wizard before queuing the download in the
 * background. OnSelect(bool) picks the game ids and sets the m_Has* flags. When the wizard
 * finishes, the ready page's task goes to DownloadInBackground. That method loads owned-game lists
 * and asks for logins based on the flags, calls Run, then queues Finish. Finish runs on the UI
 * thread: it stores new platform or playlist data, rewrites playlist files, then starts the task's
 * background stage and the completion callback. The flags and owned-game dictionaries are instance
 * fields shared by these steps.
 */
using Unbroken.ValtaLor.Windows.Processes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Data;
using System.Windows;
using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;
using static Unbroken.ValtaLor.Windows.Integrations.Gog.Gog;
using Unbroken.ValtaLor.Windows.Integrations.Amazon;
using Unbroken.ValtaLor.Windows.Integrations.Ea;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Properties;
using GameBase = Unbroken.ValtaLor.Data.GameBase;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public partial class DownloadMetadataAndMediaMenuAction : WorkingMenuActionBase
    {
        #region Public Methods

        /// <summary>
        /// Both arguments are optional. A null or empty games list makes OnSelect fall back to the
        /// current selection or, with nothing selected, the whole library. The callback receives
        /// the task's games once Finish has started the task's background stage.
        /// </summary>
        public DownloadMetadataAndMediaMenuAction(List<Game> games = null, Action<ConcurrentBag<Game>> onCompleteAction = null)
        {
            m_Games = games;
            m_OnCompleteAction = onCompleteAction;
        }

        #endregion

        #region Overrides

        public override void OnSelect()
        {


            // The parameterless menu entry always shows the wizard.
            OnSelect(false);



        }
        #endregion

        /// <summary>
        /// With skipWizard false, the user picks sources, image types and mode in a wizard. With
        /// skipWizard true, no pages are built and DownloadWithDefaults is queued instead.
        /// </summary>
        public void OnSelect(bool skipWizard)
        {
            // Skipping the wizard needs an explicit game list. Without one the call returns at
            // once, before the wait cursor or any checks.
            if (skipWizard && !(m_Games?.Any() ?? false))
            {
                return;
            }

            using (new WaitCursor())
            {
                // Starts only when the working panel is hidden, or when the bulk image downloader
                // is already processing its queue. Otherwise an error tells the user to wait.
                if(!App.MainViewModel.WorkingVisible || BulkImageDownloader.ProcessingQueue)
                {
                    Root.DataManager.ReloadIfNeeded();
                    List<string> games = null;
                    // games stays null to mean "whole library". That happens for GoAllGames, or
                    // when the selection is empty, and every later branch tests for this null.
                    if ((m_Games?.Count ?? 0) <= 0)
                    {
                        var selected = m_AllGames ? null : App.MainViewModel?.ContentViewModel?.SelectedItems;
                        if (selected != null && selected.Count > 0)
                        {
                            // Arcade items are left out, so only database ids of regular games are
                            // collected.
                            games = selected.Where(x => !(x is ArcadeItemViewModel)).Select(x => x.DatabaseID).ToList();
                        }
                    }
                    else
                    {
                        // Null entries of the supplied list are dropped before the ids are taken.
                        games = m_Games.Where(x => x != null).Select(x => x.Id).ToList();
                    }
                    // Each storefront flag is reset first and then set from either a scan of the
                    // chosen ids or a library-wide query when games is null.
                    m_HasEpicGames = false;
                    // This variable only receives the out/ref store ids from the Has* checks
                    // below, and this method never reads it afterwards.
                    string epicGameStoreId = null;
                    if(games != null)
                    {
                        foreach(var gameId in games)
                        {
                            // The scan stops at the first game that has an Epic id, so one match
                            // is enough to set the flag.
                            if (((Game)Root.DataManager.Games[gameId]).HasEpicGamesId(out epicGameStoreId, true))
                            {
                                m_HasEpicGames = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With no list, the whole library is asked whether any game has an Epic
                        // id.
                        m_HasEpicGames = Root.DataManager.ContainsAnyEpicGameId();
                    }
                    m_HasOriginGames = false;
                    if (games != null)
                    {
                        foreach (var gameId in games)
                        {
                            if (((Game)Root.DataManager.Games[gameId]).HasOriginAppId(true))
                            {
                                m_HasOriginGames = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        m_HasOriginGames = Root.DataManager.ContainsAnyOriginId();
                    }
                    m_HasAmazonGames = false;
                    if (games == null)
                    {
                        m_HasAmazonGames = Root.DataManager.ContainsAnyAmazonGameId();
                    }
                    else
                    {
                        foreach (var gameId in games)
                        {
                            // The Amazon check takes the same scratch variable by ref, so it
                            // receives whatever the earlier checks left in it.
                            if (((Game)Root.DataManager.Games[gameId]).HasAmazonGamesId(ref epicGameStoreId, true))
                            {
                                m_HasAmazonGames = true;
                                break;
                            }
                        }
                    }
                    m_HasSteamGames = false;
                    if (games == null)
                    {
                        m_HasSteamGames = Root.DataManager.ContainsAnySteamAppId();
                    }
                    else
                    {
                        foreach (var gameId in games)
                        {
                            if (((Game)Root.DataManager.Games[gameId]).HasSteamAppId(out epicGameStoreId, true))
                            {
                                m_HasSteamGames = true;
                                break;
                            }
                        }
                    }
                    m_HasGogGames = false;
                    if (games != null)
                    {
                        foreach (var gameId in games)
                        {
                            if (((Game)Root.DataManager.Games[gameId]).HasGogAppId(out epicGameStoreId, true))
                            {
                                m_HasGogGames = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        m_HasGogGames = Root.DataManager.ContainsAnyGogAppId();
                    }                    
                    // Wizard path: the page list always holds welcome, metadata source, image
                    // types and EmuMovies pages. An optional Bezel page follows, then the mode
                    // select and ready pages.
                    if (!skipWizard)
                    {
                        // A non-null list even for the whole library, so the count and the
                        // metadata source page never see null.
                        var gameIds = games?.Where(x => x != null)?.ToList() ?? new List<string>();
                        // With 3 ids the welcome text is MessageDownloadMetadataWelcome formatted
                        // with 3. With 0 ids, meaning the whole library or an all-null list, the
                        // generic description is used. The image types page gets the ids only when
                        // a list exists, and null for the whole library.
                        var pages = new List<WizardPageViewModelBase> { 
                            new WizardTextPageViewModel(Strings.MessageWelcomeDownloadMetadataMediaWizard,
                            gameIds.Count != 0 ? string.Format(CultureInfo.CurrentCulture, Strings.MessageDownloadMetadataWelcome, gameIds.Count) : Strings.MessageWelcomeDescriptionDownloadMetadataMediaWizard, false, true),
                            new DownloadMetadataMediaMetadataSourcePageViewModel(gameIds), new ImportWizardImageTypesViewModel(GetImageTypeOptions(games != null ? gameIds : null)), 
                            new ImportWizardEmuMoviesViewModel() };
                        // For a list, the Bezel page is offered only if some listed game uses an
                        // emulator whose executable name matches one of four names, compared
                        // without regard to case.
                        if (games != null)
                        {
                            foreach (var gameId in games)
                            {
                                // TryGetValue here means ids missing from the library are skipped,
                                // and so are games with a blank emulator id or an unknown
                                // emulator.
                                if (Root.DataManager.Games.TryGetValue(gameId, out Unbroken.ValtaLor.Data.GameBase g))
                                {
                                    if (!string.IsNullOrWhiteSpace(g?.EmulatorId) && Root.DataManager.Emulators.TryGetValue(g.EmulatorId, out Emulator emu))
                                    {
                                        if (emu?.ApplicationPath?.EndsWith("mame.exe", StringComparison.InvariantCultureIgnoreCase) == true
                                            || emu?.ApplicationPath?.EndsWith("retroarch.exe", StringComparison.InvariantCultureIgnoreCase) == true
                                            || emu?.ApplicationPath?.EndsWith("mame64.exe", StringComparison.InvariantCultureIgnoreCase) == true
                                            || emu?.ApplicationPath?.EndsWith("mameui.exe", StringComparison.InvariantCultureIgnoreCase) == true)
                                        {
                                            pages.Add(new BezelProjectWizardPageViewModel());
                                            // The break stops the scan after the first match, so
                                            // the Bezel page is added at most once.
                                            break;
                                        }
                                    }
                                    
                                }
                            }
                        } 
                        else
                        {
                            // For the whole library the test is looser: any game with a non-blank
                            // emulator id adds the Bezel page, whatever the emulator's executable
                            // is.
                            if(Root.DataManager.Games.Values.Select(x => (Game)x).Any(x => !string.IsNullOrWhiteSpace(x?.EmulatorId)))
                            {
                                pages.Add(new BezelProjectWizardPageViewModel());
                            }
                        }
                        // The mode select and ready pages go last. The ready page is kept in a
                        // variable so the finished task can be read from it.
                        pages.Add(new DownloadMetadataMediaModeSelectPageViewModel());
                        var readyPage = new DownloadMetadataMediaReadyPageViewModel();
                        pages.Add(readyPage);
                        var wizard = new WizardViewModel(Strings.LabelDownloadMetadataAndMediaWizard, new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/WpfResources/Download.png")),
                            ResizeMode.CanResizeWithGrip, pages);
                        bool? finished = null;
                        // The dialog is shown on the UI thread, and finished keeps the dialog
                        // result. Only true continues, so false or null, meaning cancelled or
                        // closed, downloads nothing.
                        Threading.Invoke(delegate { finished = App.MainViewModel.AddDialog(wizard); }, DispatcherPriority.Input);
                        if (finished == true)
                        {
                            // The ready page builds the task from the same games value, which is
                            // null for the whole library. The work is queued at priority rather
                            // than run on this thread.
                            Threading.PriorityQueue(() => DownloadInBackground(readyPage.GetTask(games)));
                        }
                    }
                    else
                    {
                        Threading.PriorityQueue(new Action(DownloadWithDefaults));
                    }
                }
                else
                {
                    // Shown when another working process is visible and the image queue is not
                    // being processed.
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToDownload);
                }                
            }
        }

        /// <summary>
        /// Runs off the UI thread. Every dialog and login prompt goes through Threading.Invoke.
        /// skipLogins true skips all Epic, EA and Amazon prompts, and it is passed on to Run.
        /// </summary>
        private void DownloadInBackground(DownloadMetadataTask task, bool skipLogins = false)
        {
            try
            {
                // A null task does nothing: no owned-game lists, no Run and no Finish.
                if (task != null)
                {
                    if (m_HasSteamGames)
                    {
                        // Steam owned games are fetched with the user name and API key from
                        // settings. This happens only when the chosen games have a Steam id.
                        m_SteamGames = Unbroken.ValtaLor.Windows.Integrations.Steam.GetGamesForUser(Root.DataManager.Settings.SteamUserName, Root.DataManager.Settings.SteamApiKey);
                    }
                    if (m_HasGogGames)
                    {
                        // A null GOG result becomes an empty list, so the dictionary below is
                        // always created when GOG games were flagged.
                        var games = Unbroken.ValtaLor.Windows.Integrations.Gog.Gog.GetOwnedGamesFromPublicAccount(Root.DataManager.Settings.GogProfileName) ?? new List<Gog.GameData>();
                        m_GogGames = new Dictionary<string, Gog.GameData>();
                        foreach (var game in games)
                        {
                            // Keyed by GOG app id. A later entry with the same id overwrites the
                            // earlier one instead of throwing.
                            m_GogGames[game.GogAppId] = game;
                        }
                    }
                    if (!skipLogins)
                    {
                        // A login is sought only if some chosen image type is neither of the two
                        // screenshot types. For example, ["Screenshot - Gameplay"] skips it, and
                        // ["Screenshot - Gameplay", "Box - Front"] triggers it. The same rule
                        // guards the EA and Amazon blocks.
                        if (task.ImageTypesToDownload?.Any(x => x != "Screenshot - Gameplay" && x != "Screenshot - Game Title") == true && m_HasEpicGames)
                        {
                            if (!Epic.IsLoggedIn())
                            {
                                Threading.Invoke(delegate { Epic.Login(); }, DispatcherPriority.Input);
                                // The login dialog runs on the UI thread. If the user is still not
                                // logged in afterwards, Epic games are marked to be skipped.
                                task.SkipEpicGames = !Epic.IsLoggedIn();
                            }
                            else
                            {
                                task.SkipEpicGames = false;
                            }
                        }
                        if (task.ImageTypesToDownload?.Any(x => x != "Screenshot - Gameplay" && x != "Screenshot - Game Title") == true && m_HasOriginGames)
                        {
                            var loaded = false;
                            // An existing EA token counts as consent. Otherwise the user must
                            // press OK on the prompt. Cancel leaves loaded false and no EA data is
                            // fetched.
                            if (EaAccount.HasToken)
                            {
                                loaded = true;
                            }
                            else
                            {
                                Threading.Invoke(delegate { if (MessageBoxManager.Show(Strings.MessageNotLoggedInWithEaAccount, string.Empty, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                                        { loaded = true; } }, DispatcherPriority.Input);
                            }
                            if (loaded)
                            {
                                // Login is called even when a token already exists. Owned EA games
                                // are stored only when it returns true, with an info message
                                // before and after the fetch.
                                if (EaAccount.Login())
                                {
                                    Threading.Invoke(delegate { MessageBoxManager.ShowInfo(Strings.MessageSuccessfullyLoggedInWithEaAccount); }, DispatcherPriority.Input);
                                    m_EaGames = EaAccount.GetOwnedGames();
                                    Threading.Invoke(delegate { MessageBoxManager.ShowInfo(Strings.MessageFinishedRetrivingListOfOwnedEaGames); }, DispatcherPriority.Input);
                                }
                            }
                        }
                        if (task.ImageTypesToDownload?.Any(x => x != "Screenshot - Gameplay" && x != "Screenshot - Game Title") == true && m_HasAmazonGames)
                        {
                            var loaded = false;
                            if (AmazonAccount.GetIsUserLoggedIn())
                            {
                                loaded = true;
                            }
                            else
                            {
                                Threading.Invoke(delegate { if (MessageBoxManager.Show(Strings.MessageNotLoggedInWithAmazonAccount, string.Empty, MessageBoxButton.OKCancel) == MessageBoxResult.OK) { loaded = true; } }, DispatcherPriority.Input);
                            }
                            if (loaded)
                            {
                                // Login is tried only if the user is not already logged in, and
                                // the state is checked again afterwards, because the login may not
                                // succeed.
                                if (!AmazonAccount.GetIsUserLoggedIn())
                                {
                                    AmazonAccount.Login();
                                }
                                if (AmazonAccount.GetIsUserLoggedIn())
                                {
                                    Threading.Invoke(delegate { MessageBoxManager.ShowInfo(Strings.MessageSuccessfullyLoggedInWithAmazonAccount); }, DispatcherPriority.Input);
                                    m_AmazonGames = new Dictionary<string, AmazonGame>();
                                    // Library games are keyed by GameId, and a repeated id keeps
                                    // the last entry.
                                    foreach(var game in AmazonGames.GetLibraryGames())
                                    {
                                        m_AmazonGames[game.GameId] = game;
                                    }
                                    Threading.Invoke(delegate { MessageBoxManager.ShowInfo(Strings.MessageFinishedRetrivingListOfOwnedAmazonGames); }, DispatcherPriority.Input);
                                }
                            }
                        }
                    }
                    // Run gets the same task and skipLogins flag. Finish is queued only after Run
                    // returns.
                    Run(task, skipLogins);
                    // Finish is queued rather than called, with the callback given to the
                    // constructor.
                    Threading.Queue(delegate { Finish(task, m_OnCompleteAction); });
                }
            }
            catch (Exception ex)
            {
                // On any failure the error is shown on the UI thread. The sidebar is repopulated
                // and the working panel hidden so the UI leaves its busy state, and pending bulk
                // images are still processed.
                Threading.Invoke(delegate
                {
                    MessageBoxManager.ShowException(ex);
                }, DispatcherPriority.Input);
                App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
                App.MainViewModel.WorkingViewModel.Hide();
                if (BulkImageDownloader.RequiresProcessing)
                {
                    ImageDownloaderHelp.ProcessQueue();
                }
            }
        }

        /// <summary>
        /// Shortcut that runs with the wizard for the given list, or with the selection or whole
        /// library when the list is null.
        /// </summary>
        public static void Go(List<Game> games = null)
        {
            new DownloadMetadataAndMediaMenuAction(games).OnSelect();
        }

        /// <summary>Every game of the library, whatever is selected: no list, so the ready page's task is the all-games one (its playlists too).</summary>
        public static void GoAllGames()
        {
            // m_AllGames is not readonly, so the object initializer can set it after the
            // constructor runs.
            new DownloadMetadataAndMediaMenuAction { m_AllGames = true }.OnSelect();
        }

        /// <summary>
        /// Static, and runs entirely inside one UI-thread invoke. The task's ModeName decides what
        /// is saved: platforms, playlists, or nothing extra before the task's background stage
        /// starts.
        /// </summary>
        protected static void Finish(DownloadMetadataTask task, Action<ConcurrentBag<Game>> onCompleteAction)
        {
            Threading.Invoke(delegate
            {
                if (task.ModeName == Strings.LabelPlatforms)
                {
                    foreach(var pTuple in task.NewPlatforms)
                    {
                        if(Root.DataManager.Platforms.TryGetValue(pTuple.Key, out Unbroken.ValtaLor.Data.PlatformBase p))
                        {
                            // Each new platform entry is appended to the existing platform with
                            // the same key. Keys that are not in the library are ignored.
                            p.AddPlatformAppend(pTuple.Value);
                        }
                    }
                    // The platform data file is saved once, after all appends.
                    Root.DataManager.Save(DataFile.Platforms);
                }
                else if (task.ModeName == Strings.LabelPlaylists || task.ModeName == Strings.LabelAll)
                {
                    // Both Playlists and All modes handle playlists, unless the task says to skip
                    // playlist metadata.
                    if (!task.SkipPlaylistMetadata)
                    {
                        var playlistWasGameBase = new List<string>();
                        var playlistWasGame = new List<string>();
                        foreach (var playlist in task.NewPlaylists)
                        {
                            // entries whose game the library has (a Game), and entries that are only the playlist's record of a game
                            var gameBaseCount = playlist.Value.Games.Count(x => !Root.DataManager.Games.ContainsKey(x.GameId ?? string.Empty));
                            // A null GameId is looked up as an empty string. So for a playlist
                            // with 2 unknown and 0 known entries, gameBaseCount is 2 and gameCount
                            // is 0.
                            var gameCount = playlist.Value.Games.Count(x => Root.DataManager.Games.ContainsKey(x.GameId ?? string.Empty));
                            // Only one-sided playlists are queued for the file rewrite. A playlist
                            // with both kinds of entries, or with no entries, goes into neither
                            // list but is still added below.
                            if (gameBaseCount > 0 && gameCount == 0)
                            {
                                playlistWasGameBase.Add(playlist.Value.Title);
                            }
                            else if (gameBaseCount == 0 && gameCount > 0)
                            {
                                playlistWasGame.Add(playlist.Value.Title);
                            }
                            // Every new playlist is added, whatever its classification, and the
                            // file is saved once after the loop.
                            Root.DataManager.AddPlaylist(playlist.Value);
                        }
                        Root.DataManager.Save(DataFile.Playlists);
                        var playlistsSkipped = new Dictionary<string, string>();
                        Playlist playlistBase;
                        foreach (var playlistTitle in playlistWasGameBase)
                        {
                            // Titles are matched exactly and the first playlist with that title is
                            // used. The inner null check repeats this condition.
                            if ((playlistBase = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Title == playlistTitle)) != null)
                            {
                                if (playlistBase != null)
                                {
                                    // Filters become "FieldKey ComparisonTypeKey Value" joined by
                                    // semicolons. For example, two filters (a, b, c) and (d, e, f)
                                    // give "a b c;d e f", and no filters give an empty string.
                                    var dataPlaylist = new JsonPlaylist { Name = playlistBase.Title, Filter = string.Join(";", playlistBase.Filters.Select(f => f.FieldKey + " " + f.ComparisonTypeKey + " " + f.Value)) };
                                    var appendEmulators = new List<PlaylistEmulator>();
                                    // Emulator platform entries are collected from all emulators
                                    // whose platform name equals the playlist title.
                                    var playlistEmulators = Root.DataManager.Emulators.Values.SelectMany(e => e.Platforms).Where(ep => ep.Platform == playlistBase.Title).ToList(); if (playlistEmulators.Any())
                                    {
                                        foreach (var emu in playlistEmulators)
                                        {
                                            if (Root.DataManager.Emulators.TryGetValue(emu.Emulator, out Emulator emuFound))
                                            {
                                                if (!string.IsNullOrWhiteSpace(emuFound?.ApplicationPath))
                                                {
                                                    // Only emulators found by id with a non-blank
                                                    // application path are listed. The default one is
                                                    // marked as not a fallback, and the others as
                                                    // fallbacks.
                                                    appendEmulators.Add(new PlaylistEmulator { EmulatorTitle = emuFound.Title, UseAsFallback = !emu.IsDefault, UseAsFallbackSpecified = true });
                                                }
                                            }
                                        }
                                        // Emulators is set only when some entries matched. It can
                                        // still be an empty array if none had an application path.
                                        dataPlaylist.Emulators = appendEmulators.ToArray();
                                    }
                                    try
                                    {
                                        try
                                        {
                                            // Polls every 100 ms until the playlist path is no
                                            // longer in use. An exception while polling ends the
                                            // wait and the write goes ahead.
                                            while(CWrapper.InUse(Root.DataManager.GetPlaylistPath(dataPlaylist)))
                                            {
                                                System.Threading.Thread.Sleep(100);
                                            }
                                        }
                                        catch { }
                                        // A write failure is caught by the outer handler and
                                        // recorded under the playlist title. The other playlists
                                        // still run.
                                        JsonPlaylistReader.WriteToPath(dataPlaylist, Root.DataManager.GetPlaylistPath(dataPlaylist));
                                        try
                                        {
                                            var builder = new UriBuilder(Root.DataManager.GetPlaylistPath(dataPlaylist));
                                            builder.Scheme = Uri.UriSchemeFile;
                                            builder.Host = String.Empty;
                                            builder.Port = -1;
                                            builder.UserName = String.Empty;
                                            builder.Password = String.Empty;
                                            // Any failure in building or registering the pointer
                                            // is ignored. It does not mark the playlist as
                                            // skipped.
                                            App.FileBridge.AddPointer(new Uri(builder.ToString()).AbsoluteUri.Substring(8));
                                        }
                                        catch { }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The message is kept for the summary shown after both
                                        // loops.
                                        playlistsSkipped.Add(playlistTitle, ex.Message);
                                    }
                                }
                            }
                        }
                        // Same rewrite for playlists whose entries are all library games.
                        foreach (var playlistTitle in playlistWasGame)
                        {
                            if ((playlistBase = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Title == playlistTitle)) != null)
                            {
                                if (playlistBase != null)
                                {
                                    var dataPlaylist = new JsonPlaylist { Name = playlistBase.Title, Filter = string.Join(";", playlistBase.Filters.Select(f => f.FieldKey + " " + f.ComparisonTypeKey + " " + f.Value)) };
                                    var appendEmulators = new List<PlaylistEmulator>();
                                    var playlistEmulators = Root.DataManager.Emulators.Values.SelectMany(e => e.Platforms).Where(ep => ep.Platform == playlistBase.Title).ToList(); if (playlistEmulators.Any())
                                    {
                                        foreach(var emu in playlistEmulators)
                                        {
                                            if (Root.DataManager.Emulators.TryGetValue(emu.Emulator, out Emulator emuFound))
                                            {
                                                if (!string.IsNullOrWhiteSpace(emuFound?.ApplicationPath))
                                                {
                                                    appendEmulators.Add(new PlaylistEmulator { EmulatorTitle = emuFound.Title, UseAsFallback = !emu.IsDefault, UseAsFallbackSpecified = true });
                                                }
                                            }
                                        }
                                        dataPlaylist.Emulators = appendEmulators.ToArray();
                                    }
                                    try
                                    {
                                        try
                                        {
                                            while(CWrapper.InUse(Root.DataManager.GetPlaylistPath(dataPlaylist)))
                                            {
                                                System.Threading.Thread.Sleep(100);
                                            }
                                        }
                                        catch { }
                                        JsonPlaylistReader.WriteToPath(dataPlaylist, Root.DataManager.GetPlaylistPath(dataPlaylist));
                                        try
                                        {
                                            var builder = new UriBuilder(Root.DataManager.GetPlaylistPath(dataPlaylist));
                                            builder.Scheme = Uri.UriSchemeFile;
                                            builder.Host = String.Empty;
                                            builder.Port = -1;
                                            builder.UserName = String.Empty;
                                            builder.Password = String.Empty;
                                            App.FileBridge.AddPointer(new Uri(builder.ToString()).AbsoluteUri.Substring(8));
                                        }
                                        catch { }
                                    }
                                    catch (Exception ex)
                                    {
                                        playlistsSkipped.Add(playlistTitle, ex.Message);
                                    }
                                }
                            }
                        }
                        // All skipped playlists are reported together in one exception dialog,
                        // queued at Background priority.
                        if (playlistsSkipped?.Any() == true)
                        {
                            Threading.Invoke(delegate
                            {
                                // Each entry reads "The playlist 'title' could not be updated:"
                                // followed by its error message, and the entries are separated by
                                // newlines.
                                MessageBoxManager.ShowException(new Exception(
                                    $"{App.ErrorHeader} : {string.Join(Environment.NewLine, playlistsSkipped.Select(x => $"The playlist '{x.Key}' could not be updated:\n{Environment.NewLine}{x.Value}"))}"));
                            }, DispatcherPriority.Background);
                        }
                    }
                }
                // The Worked and Finished handlers are attached in a call issued before the one
                // that starts task.Background().
                Threading.InvokeBackground(delegate
                {
                    task.Worked += OnTaskWorked;
                    task.Finished += OnTaskFinished;
                }, DispatcherPriority.Background);

                Threading.InvokeNormal(delegate
                {
                    task.Background();
                    // The callback receives the task's game bag right after task.Background() is
                    // called.
                    onCompleteAction?.Invoke(task.Games);

                }, DispatcherPriority.Input);
            }, DispatcherPriority.Input);

        }


        #region Raw members


        /// <summary>
        /// Games passed to the constructor. When null or empty, OnSelect uses the selection or the
        /// whole library.
        /// </summary>
        private readonly List<Game> m_Games;
        /// <summary>
        /// Set only by GoAllGames, so the current selection is ignored and the whole library is
        /// used.
        /// </summary>
        private bool m_AllGames;
        private readonly Action<ConcurrentBag<Game>> m_OnCompleteAction;
        /// <summary>
        /// Amazon library games by GameId. Filled only after an Amazon login in
        /// DownloadInBackground.
        /// </summary>
        private Dictionary<string, AmazonGame> m_AmazonGames;
        /// <summary>
        /// True when a chosen game, or any library game for a whole-library run, has an Amazon id.
        /// Set in OnSelect.
        /// </summary>
        private bool m_HasAmazonGames;
        private bool m_HasEpicGames;
        /// <summary>
        /// Owned EA games. Set only after a successful EA login.
        /// </summary>
        private Dictionary<string, EaGame> m_EaGames;
        private bool m_HasGogGames;
        /// <summary>
        /// Owned GOG games from the public profile, keyed by GOG app id.
        /// </summary>
        private Dictionary<string, Gog.GameData> m_GogGames;
        private bool m_HasOriginGames;
        /// <summary>
        /// Owned Steam games for the configured account. Fetched only when Steam games were
        /// flagged.
        /// </summary>
        private Dictionary<int, Integrations.Steam.OwnedSteamGameData> m_SteamGames;
        private bool m_HasSteamGames;

        #endregion
    }
}
