/*
 * Handles update checks and installs, the forgot-password window, content backgrounds, the pause
 * overlay for a running game, install and uninstall callbacks, and merging Steam and GOG play data
 * into games. CheckForUpdates downloads a short text reply in the background, and when it names an
 * .exe it builds a download URL and passes it to DownloadAndUpdate, which runs the updater dialog,
 * starts the core executable with -update and closes this window. FinishUpdateDownload offers the
 * same launch for a file that has already been downloaded. The pause script fields are filled by
 * DisplayPauseWindow or DisplayPauseWindowScummVM and read later by ShowPauseWindow, so whichever
 * ran last decides the scripts. QueueUpdateBackground keeps the most recent request in
 * requestedBackgroundPath so that late image callbacks from older requests are dropped.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml.Serialization;
using Caliburn.Micro;
using Clipboard = System.Windows.Clipboard;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public sealed partial class MainViewModel : ViewModelBase, Unbroken.ValtaLor.Plugins.Data.IValtaLorMainViewModel {
        #region Fields & Properties

        /// <summary>
        /// When true, the working view model is hidden as soon as the update reply arrives, before
        /// the reply is parsed.
        /// </summary>
        private bool updateCheckHideWorkingViewModel;
        /// <summary>
        /// Only a reply ending in ".exe" counts as an update; an empty or other reply shows the
        /// up-to-date message when showIfUpToDate is set. For example, "Setup-beta.exe" with
        /// BetaUpgrades off matches neither branch and returns silently.
        /// </summary>
        public void CheckForUpdates(bool showIfUpToDate = true, bool isBackgroundUpdate = false, bool showWhenNoUpdate = false) {
            var client = NetUtil.CreateWebClient();

            // Reading args.Result rethrows a failed download's error, which lands in the catch
            // below and is only logged.
            client.DownloadStringCompleted += (sender, args) => {
                if (updateCheckHideWorkingViewModel) {
                    WorkingViewModel.Hide();
                }

                try {
                    string file;
                    var result = args.Result?.Trim();
                    if (!string.IsNullOrEmpty(result) && result.EndsWith(".exe")) {
                        // A beta build is offered only to users who opted into beta upgrades.
                        if (result.Contains("beta") && Root.DataManager.Settings.BetaUpgrades) {
                            // The random Guid makes every request URL distinct; the settings Id is
                            // always appended.
                            file = "https://www.updates.example/Handlers/RushDownloadBeta.ashx?r=" + Guid.NewGuid() + "&i=" + Root.DataManager.Settings.Id;
                            
                            // The machine id is added only when it has text, and the l parameter
                            // only when AssetTransformerProxy returns true.
                            if (!string.IsNullOrWhiteSpace(State.MachineId)) {
                                file += "&m=" + State.MachineId;
                            }
                            
                            if (BroadcasterObserverID.AssetTransformerProxy()) {
                                file += "&l=" + Root.Graphing.Id;
                            }

                            DownloadAndUpdate(file, result, isBackgroundUpdate);
                        } else if (!result.Contains("beta")) {
                            file = "https://www.updates.example/Handlers/RushDownload.ashx?r=" + Guid.NewGuid() + "&i=" + Root.DataManager.Settings.Id;

                            if (!string.IsNullOrWhiteSpace(State.MachineId)) {
                                file += "&m=" + State.MachineId;
                            }

                            if (BroadcasterObserverID.AssetTransformerProxy()) {
                                file += "&l=" + Root.Graphing.Id;
                            }

                            DownloadAndUpdate(file, result, isBackgroundUpdate);
                        }

                        // Returning here for any .exe reply, including a skipped beta, means the
                        // up-to-date message is never shown in that case.
                        return;
                    }

                    if (showIfUpToDate) {
                        MessageBoxManager.ShowInfo(Properties.Strings.InfoUpdateCheckComplete);
                    }
                } catch (Exception e) { Root.Logging.PublishIgnoredException(e); }
            };

            var urlToSource = "https://www.updates.example/files/doc/newest.txt";
            // The l parameter is added to the version URL only for background checks.
            if (isBackgroundUpdate && BroadcasterObserverID.AssetTransformerProxy()) {
                urlToSource += "?l=" + Root.Graphing.Id;
            }

            Threading.InvokeBackground(() => client.DownloadStringAsync(new Uri(urlToSource)));
        }

        /// <summary>
        /// Stops the background updater thread before showing the modal updater dialog. Nothing is
        /// launched unless the dialog returns true.
        /// </summary>
        private void DownloadAndUpdate(string url, string file, bool background) {
            this.mainWindow.Activate();
            
            var updater = new UpdaterViewModel(new Uri(url), file);
            BackgroundUpdater.KillBackgroundUpdaterThread();
            if (new WindowManager().ShowDialog(updater) == true) {
                try {
                    // The downloaded path is quoted so paths with spaces reach the updater as one
                    // argument.
                    Process.Start(Path.Combine(NamingHelper.RootFolder, "Core", "ValtaLor.exe"), "-update \"" + updater.FilePath + "\"");
                } catch (System.ComponentModel.Win32Exception e) {
                    // If the executable cannot be started, the error is shown and the main window
                    // stays open.
                    MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Properties.Strings.ErrorValtaLorSetup, e.Message));
                    return;
                }

                // Closing happens only after the updater process has started.
                this.Close(true);
            }
        }

        /// <summary>
        /// Does nothing for a null or empty path. The prompt runs on the dispatcher at Input
        /// priority, and a type containing "Beta" (case-sensitive) selects the beta message; Yes is
        /// the default button.
        /// </summary>
        private void FinishUpdateDownload(string filePath, string type) {
            if (!string.IsNullOrEmpty(filePath)) {
                Threading.Invoke(() => {
                    if (MessageBoxManager.PromptYesNo(!type.Contains("Beta") ? Properties.Strings.MessageNewOfficialUpdateDownloaded : Properties.Strings.MessageNewBetaUpdateDownloaded, DialogTheming.Controls.MessageBoxResult.Yes) == DialogTheming.Controls.MessageBoxResult.Yes) {
                        try {
                            Process.Start(Path.Combine(NamingHelper.RootFolder, "Core", "ValtaLor.exe"), "-update \"" + filePath + "\"");
                        } catch (System.ComponentModel.Win32Exception e) {
                            MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Properties.Strings.ErrorValtaLorSetup, e.Message));
                            return;
                        }

                        this.Close(true);
                    } else {
                        // On No, the path is handed to BackgroundUpdater.CreateUpdateStatus
                        // instead of being installed now.
                        BackgroundUpdater.CreateUpdateStatus(filePath);
                    }
                }, DispatcherPriority.Input);
            }
        }
        #endregion

        #region WindowListeners
        public void ShowForgotYourPasswordWindow() {
            // The hide action is captured only if an embedded browser window exists at call time;
            // the reset window's callback then reactivates the main window and runs it.
            Action hackFunc = null;
            if (State.EmbeddedBroswerWindow != null) {
                hackFunc = () => {
                    State.EmbeddedBroswerWindow.Hide();
                };
            }

            ResetPasswordViewModel.ShowForgotYourPasswordWindow(false, () => {
                this.mainWindow.Activate();
                hackFunc?.Invoke();
            });
            // Afterwards the browser is reloaded and shown or hidden according to the current
            // login state.
            if (State.EmbeddedBroswerWindow != null) {
                State.EmbeddedBroswerWindow.Reload();
                if (State.IsLoggedIn) {
                    State.EmbeddedBroswerWindow.Hide();
                } else {
                    State.EmbeddedBroswerWindow.Show();
                }
            }
        }
        #endregion // END WindowListeners

        #region BackgroundBoiler

        /// <summary>
        /// Holds the most recent requested background; callbacks compare against it to discard
        /// results from superseded requests.
        /// </summary>
        private string requestedBackgroundPath;
        public void QueueUpdateBackground(Uri pathOrUrl) {
            var path = pathOrUrl.IsAbsoluteUri ? pathOrUrl.ToString().Replace("%20", " ") : Path.GetFullPath(pathOrUrl.ToString());
            requestedBackgroundPath = path;

            if (string.IsNullOrEmpty(path)) {
                return;
            }

            // Compared ignoring case under the current culture.
            var isSearchResult = string.Equals(path, SearchExtensions.SearchResultsBackground, StringComparison.CurrentCultureIgnoreCase);

            BitmapSource pendingImage = null;
            BitmapSource pendingVideo = null;

            // Builds a still background with no video frame, and only if this path is still the
            // latest request; it is passed by ref to both loaders below.
            Action<BitmapSource> cancelCheck = source => {
                if (this.requestedBackgroundPath == path) {
                    this.ContentBackgroundViewModel = new ContentBackgroundViewModel(source as BitmapFrame, null, path, true);
                }
            };

            // The image and video callbacks share pendingImage and pendingVideo, so whichever
            // arrives second builds the combined background, in either order.
            LataObserverID.DefineGetBitmapThumb(isSearchResult, path, ref cancelCheck, source => {
                if (this.requestedBackgroundPath != path) {
                    return;
                }

                pendingImage = source;
                if (pendingVideo != null) {
                    this.ContentBackgroundViewModel = new ContentBackgroundViewModel(pendingImage as BitmapFrame, pendingVideo as BitmapFrame, path, false);
                }
            });

            LataObserverID.CheckThumbVideoOrWhatever(isSearchResult, path, ref cancelCheck, source => {
                if (this.requestedBackgroundPath != path) {
                    return;
                }

                pendingVideo = source;
                if (pendingImage != null) {
                    this.ContentBackgroundViewModel = new ContentBackgroundViewModel(pendingImage as BitmapFrame, pendingVideo as BitmapFrame, path, false);
                }
            });
        }

        /// <summary>
        /// Each step is posted separately at Background priority with its own try, so one failing
        /// step does not stop the others. The order is the NLQ fetch, then "media", then "scans"
        /// followed by null.
        /// </summary>
        private void BroadcastMediaModified() {
            Threading.Invoke(() => {
                try {
                    NlqIndex.PerformNlqFetch();
                } catch (Exception e) {
                    Root.Logging.PublishIgnoredException(e);
                }
            }, DispatcherPriority.Background);

            Threading.Invoke(() => {
                try {
                    Root.DataManager.BroadcastModified("media");
                } catch (Exception e) {
                    Root.Logging.PublishIgnoredException(e);
                }
            }, DispatcherPriority.Background);
            Threading.Invoke(() => {
                try {
                    Root.DataManager.BroadcastModified("scans");
                    Root.DataManager.BroadcastModified(null);
                } catch (Exception e) {
                    Root.Logging.PublishIgnoredException(e);
                }
            }, DispatcherPriority.Background);
            // Queues a five-second (5000 ms) sleep after the broadcasts.
            Threading.Queue(() => {
                try {
                    Utility.Sleep(5000);
                } catch (Exception e) {
                    Root.Logging.PublishIgnoredException(e);
                }
            });
        }

        /// <summary>
        /// Broadcasts first, then loads the new background; a null URI sets the empty background at
        /// once.
        /// </summary>
        public void ChangeContentBackground(Uri backgroundUri) {
            this.BroadcastMediaModified();

            LataObserverID.IsRendererServiceBroadcastNeeded();

            if (backgroundUri != null) {
                this.QueueUpdateBackground(backgroundUri);
            } else {
                this.ContentBackgroundViewModel = ContentBackgroundViewModel.Empty();
            }
        }

        /// <summary>
        /// Sets the background straight from the string and leaves requestedBackgroundPath
        /// unchanged, so a load still pending from QueueUpdateBackground can replace it later.
        /// </summary>
        public void SetContentBackground(string str) {
            this.ContentBackgroundViewModel = new ContentBackgroundViewModel(str);
        }
        #endregion // END BackgroundBoiler

        #region PauseMenuWindow
        /// <summary>
        /// The script fields hold AutoHotkey scripts with {{{StartupEXE}}} replaced by ExeBeingRun.
        /// A field is null when the emulator has no such script.
        /// </summary>
        private string m_PauseScript;

        private string m_ResumeScript;

        private string m_ResetScript;

        private string m_SaveStateScript;

        private string m_LoadStateScript;

        private string m_SwapDiscsScript;

        /// <summary>
        /// These two flags are passed unchanged to MainPauseViewModel.
        /// </summary>
        private bool m_RemovepreviousWindowInstance;

        private bool m_ResetWindowToMemory;

        /// <summary>
        /// Loads the DOSBox scripts, replacing any set earlier.
        /// </summary>
        internal void DisplayPauseWindow() {
            this.m_PauseScript = LocalDbEmulator.GetPauseAutoHotkeyScript("DOSBox")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_ResumeScript = LocalDbEmulator.GetResumeAutoHotkeyScript("DOSBox")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_ResetScript = LocalDbEmulator.GetResetAutoHotkeyScript("DOSBox")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_SaveStateScript = LocalDbEmulator.GetSaveStateAutoHotkeyScript("DOSBox")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_LoadStateScript = LocalDbEmulator.GetLoadStateAutoHotkeyScript("DOSBox")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_SwapDiscsScript = LocalDbEmulator.GetSwapDiscsAutoHotkeyScript("DOSBox")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
        }

        /// <summary>
        /// Same as DisplayPauseWindow but for ScummVM; whichever of the two ran last supplies the
        /// scripts.
        /// </summary>
        private void DisplayPauseWindowScummVM()
        {
            this.m_PauseScript = LocalDbEmulator.GetPauseAutoHotkeyScript("ScummVM")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_ResumeScript = LocalDbEmulator.GetResumeAutoHotkeyScript("ScummVM")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_ResetScript = LocalDbEmulator.GetResetAutoHotkeyScript("ScummVM")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_SaveStateScript  = LocalDbEmulator.GetSaveStateAutoHotkeyScript("ScummVM")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_LoadStateScript = LocalDbEmulator.GetLoadStateAutoHotkeyScript("ScummVM")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
            this.m_SwapDiscsScript = LocalDbEmulator.GetSwapDiscsAutoHotkeyScript("ScummVM")?.Replace("{{{StartupEXE}}}", this.ExeBeingRun);
        }

        /// <summary>
        /// Acts as a toggle: if the pause view is open, play-time tracking resumes and the view
        /// closes. Otherwise it opens only while the launching process is alive and a game is being
        /// played.
        /// </summary>
        public void ShowPauseWindow() {
            var instance = MainPauseView.Instance;
            var process = GameBase.LaunchingProcess;

            if (instance != null) {
                GameTimeTracker.Resume();
                instance.CloseAndDispose();
                return;
            }

            if (process == null || process.HasClosed() || this.GameBeingPlayed == null) {
                return;
            }

            // Tracking is paused before the window opens, and audio is muted only when the setting
            // asks for it.
            GameTimeTracker.Pause();

            if (Root.DataManager.Settings.PauseScreenMuting) {
                AudioManager.MuteIfNeeded();
            }

            new WindowManager().ShowWindow(new MainPauseViewModel(new PauseViewModel(this.GameBeingPlayed), this.m_PauseScript, this.m_ResumeScript, this.m_ResetScript, this.m_SaveStateScript, this.m_LoadStateScript, this.m_SwapDiscsScript, ExeBeingRun, m_RemovepreviousWindowInstance, m_ResetWindowToMemory));
        }
        #endregion // END PauseMenuWindow

        #region InstallCallbacks

        /// <summary>
        /// Recent games are refreshed only on success and only if the affected game is in that
        /// list; platforms are always refreshed.
        /// </summary>
        public void InstallCompleted(InstallMonitor monitor) {
            if (monitor.Success) {
                if (this.RecentGames.Any(i => i.Game == monitor.AffectedGame)) {
                    this.RefreshRecentGames();
                }
            }
            this.RefreshPlatforms();

            // When the monitor has a ProtoItem, the current view's selection moves to its first
            // item.
            if (monitor.ProtoItem != null) {
                MM.MainView.CurrentView.Items.MoveCurrentToFirst();
            }
            
            // These refreshes are appended to PostProcessActions, so they run whenever that list
            // is processed, not here.
            this.PostProcessActions.Add(() => TasksViewModel.Instance.RefreshUnfinishedTaskButtonData());
            this.PostProcessActions.Add(() => Root.DataManager.BroadcastModified("media"));
            this.PostProcessActions.Add(() => Root.DataManager.BroadcastModified("filters"));
        }

        /// <summary>
        /// Returns without any refresh when there is no affected game.
        /// </summary>
        public void UninstallCompleted(UninstallMonitor monitor) {
            var affectedGame = monitor.AffectedGame;
            if (affectedGame == null) {
                return;
            }

            if (this.RecentGames.Any(i => i.Game == monitor.AffectedGame)) {
                this.RefreshRecentGames();
            }
            this.RefreshPlatforms();
        }
        #endregion // END InstallCallbacks

        #region WindowListeners
        /// <summary>
        /// Activates the main window before opening settings on the General page.
        /// </summary>
        private void ShowOptions() {
            this.mainWindow.Activate();
            SettingsViewModel.ShowSettings(Root.DataManager.Settings, SettingsPageName.General, true);
        }
        #endregion // END WindowListeners

        #region MetadataAssociation
        /// <summary>
        /// Merges Steam and then GOG data into a Game; any other GameBase is ignored. Steam values
        /// overwrite, and Steam playtime is multiplied by 60, so 90 becomes 5400. GOG only raises
        /// playtime and moves last-played later; with 5400 from Steam and 3000 from GOG the result
        /// stays 5400.
        /// </summary>
        private void UpdateRecentGamesDataFromSteamMetadata(GameBase gameBase, bool doAndUpdate) {
            if (!(gameBase is Data.Game g)) {
                return;
            }

            // The Steam step is skipped when the app id string does not parse as an int.
            if (g.HasSteamAppId(out var appIdString) && int.TryParse(appIdString, out var gameId)) {
                if (this.steamOwnedGamesData.TryGetValue(gameId, out var steamOwnedGameData)) {
                    g.PlayTime = steamOwnedGameData.PlayTime * 60;
                    g.LastPlayedDate = steamOwnedGameData.LastPlayed;
                    g.HasSteamAchievements = steamOwnedGameData.HasAchievements;
                }
            }

            if (g.HasGogAppId(out var gogGameId)) {
                // Finds the first GOG entry whose id matches exactly, by a linear search.
                if (this.gogOwnedGamesData.FirstOrDefault(ownedGameDataI => String.Equals(ownedGameDataI.GogAppId, gogGameId)) is Gog.GameData ownedGameData) {
                    if (g.PlayTime < ownedGameData.Playtime) {
                        g.PlayTime = ownedGameData.Playtime;
                    }
                    if (g.LastPlayedDate == null || g.LastPlayedDate < ownedGameData.LastPlayed) {
                        g.LastPlayedDate = ownedGameData.LastPlayed;
                    }
                    g.HasGogAchievements = ownedGameData.HasAchievements;
                }
            }

            // With no additional applications, the game's own update still stands.
            if (g.AdditionalApplications == null) {
                return;
            }

            // Cast throws InvalidCastException if any entry is not an AdditionalApplication.
            foreach (var addApp in g.AdditionalApplications.Cast<AdditionalApplication>()) {
                if (addApp.SteamAppId != null) {
                    if (this.steamOwnedGamesData.TryGetValue(addApp.SteamAppId.Value, out var addAppSteamData)) {
                        addApp.PlayTime = addAppSteamData.PlayTime * 60;
                        addApp.LastPlayed = addAppSteamData.LastPlayed;
                        // Achievement flags are written to the parent game, so the last matching
                        // app decides them.
                        g.HasSteamAchievements = addAppSteamData.HasAchievements;
                        // Continuing here skips the GOG merge for apps that already matched on
                        // Steam.
                        continue;
                    }
                }

                if (!string.IsNullOrWhiteSpace(addApp.GogAppId)) {
                    if (this.gogOwnedGamesData.FirstOrDefault(ownedGameDataI => String.Equals(ownedGameDataI.GogAppId, addApp.GogAppId)) is Gog.GameData addAppGogData) {
                        if (addApp.PlayTime < addAppGogData.Playtime) {
                            addApp.PlayTime = addAppGogData.Playtime;
                        }
                        if (addApp.LastPlayed == null || addApp.LastPlayed < addAppGogData.LastPlayed) {
                            addApp.LastPlayed = addAppGogData.LastPlayed;
                        }
                        g.HasGogAchievements = addAppGogData.HasAchievements;
                    }
                }
            }
        }
        #endregion // END MetadataAssociation

    }
}
