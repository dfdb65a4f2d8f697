/*
 * Decides whether a launch runs behind a full-screen startup screen and, if so, builds that screen
 * and launches from it. TryShow picks an emulator and checks the global, emulator and per-game
 * settings. It then binds a new view model to its located view inside a topmost maximized window,
 * sets OnProcessLaunched and calls Start. StartGame, overriding the base class, queues one of
 * three launch paths: emulator, plain game or additional application. Each path passes a progress
 * callback, a minimum-display deadline, an abort check and a load delay to its launch call. On
 * success it fires OnProcessLaunched, notifies game-launching plugins and records play statistics;
 * on error it closes the startup window and shows the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.ViewModels;
using Unbroken.ValtaLor.Windows.Views;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class StartupViewModel : StartupViewModelBase
    {
        public StartupViewModel(Game game, AdditionalApplication app, Emulator emulator, string commandLine, int minimumStartupScreenDisplayTime, bool aggressiveWindowHiding, int loadDelay, bool skipDependencyCheck)
            : base(game, app, emulator, commandLine, minimumStartupScreenDisplayTime, aggressiveWindowHiding, loadDelay, skipDependencyCheck)
        {
            
        }

        // How long the startup screen stays at least (no setting names it).
        private const int MinimumDisplayTime = 2000;

        /// <summary>
        /// When the options ask for the startup screen (and neither the emulator nor the game's own startup settings turn it off),
        /// shows it full screen with the startup theme's view and starts the game, or the additional application, from it; the
        /// screen closes when the game exits (the main window's exit handler), or at once when no process of the game is left to
        /// wait for. False when no startup screen is used: the caller starts the game itself.
        /// </summary>
        public static bool TryShow(Game game, AdditionalApplication app, bool skipDependencyCheck)
        {
            // Without an additional application, DOSBox and ScummVM games get no emulator id, and
            // other games use their own. With one, its own id is used if it uses an emulator,
            // falling back to the game's id; otherwise there is none. For example, an application
            // with UseEmulator set and a null EmulatorId takes the game's EmulatorId.
            var emulatorId = app == null ? (game.UseDosBox || game.UseScummVm ? null : game.EmulatorId) : app.UseEmulator ? app.EmulatorId ?? game.EmulatorId : null;
            // A null id is swapped for an empty string so the lookup never gets a null key; when
            // nothing matches, emulator stays null.
            Root.DataManager.Emulators.TryGetValue(emulatorId ?? string.Empty, out var emulator);
            // the game's own startup settings are a premium setting
            var overrides = game.OverrideDefaultStartupScreenSettings && Root.IsValtaLorPremium;
            // A null emulator counts as allowing the screen, so only an emulator with
            // UseStartupScreen off vetoes it. Per-game settings veto only when they apply
            // (overrides true), and manual additional applications never get the screen.
            if (!Root.DataManager.Settings.UseStartupScreen || !(emulator?.UseStartupScreen ?? true) || (overrides && !game.UseStartupScreen) || app?.IsManual() == true)
                return false;

            // The emulator found above only feeds the check and is passed as null, as is the
            // command line. Aggressive window hiding comes from the game only when its own
            // settings apply, while the load delay always comes from the game.
            var viewModel = new StartupViewModel(game, app, null, null, MinimumDisplayTime, overrides && game.AggressiveWindowHiding, game.StartupLoadDelay, skipDependencyCheck);
            // Caliburn.Micro finds the view for this view model and binds it before the view is
            // placed in the window.
            var view = Caliburn.Micro.ViewLocator.LocateForModel(viewModel, null, null);
            Caliburn.Micro.ViewModelBinder.Bind(viewModel, view, null);
            var window = new MainStartupView
            {
                Content = view,
                DataContext = viewModel,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                WindowState = WindowState.Maximized,
                Topmost = true,
                Background = System.Windows.Media.Brushes.Black,
                Title = game.Title ?? string.Empty
            };
            // The callback is marshalled to the UI thread. It drops Topmost so the launched
            // program can come to the front. It closes at once when there is no launching process
            // (null makes the comparison true) or it has already exited.
            viewModel.OnProcessLaunched = () => Threading.Invoke(() =>
            {
                window.Topmost = false;
                if (GameBase.LaunchingProcess?.HasExited != false)
                    window.CloseAndDispose();
            });
            // The window is shown before Start so the screen is up while the launch runs.
            window.Show();
            viewModel.Start();
            return true;
        }

        /// <summary>
        /// The emulator path takes precedence, so an emulator set on the view model wins even when
        /// an additional application is present. Each path is queued through Threading rather than
        /// run inline.
        /// </summary>
        protected override void StartGame()
        {
            if (this.emulator != null)
            {
                Threading.Queue(this.PlayInEmulator);
            }
            else if (this.app == null)
            {
                Threading.Queue(this.PlayGame);
            }
            else
            {
                Threading.Queue(this.LaunchAdditionalApplication);
            }
        }

        private void PlayInEmulator()
        {
            // The view is captured once, and the abort check treats a missing window as aborted.
            var view = MainStartupView.Instance;
            this.lastProgressReportedTime = DateTime.Now;
            String error = null;
            // The deadline is the display time plus the minimum display time, e.g. 2000 ms gives
            // two seconds after the screen appeared. The load delay counts only with aggressive
            // hiding; otherwise 0 is passed.
            error = this.SelectedGame.PlayEmulator(Root.DataManager, this.UpdateProgress, FileHelper.GetFullPath(this.SelectedGame.ApplicationPath), this.emulator.Id, null, this.commandLine, (DateTime?)this.timeDisplayed.AddMilliseconds((double)this.minimumStartupScreenDisplayTime), () => view?.IsAborted ?? true, this.aggressiveWindowHiding ? this.loadDelay : 0, skipDependencyCheck: this.skipDependencyCheck);

            if (String.IsNullOrEmpty(error))
            {
                // OnProcessLaunched is null unless set by TryShow.
                if (this.OnProcessLaunched != null)
                    this.OnProcessLaunched();

                // A failing plugin is logged and skipped, so the other plugins still run and
                // statistics are still recorded.
                foreach (var gameLauncher in Root.GameLaunchingPlugins.Values)
                {
                    try
                    {
                        gameLauncher.OnAfterGameLaunched(this.SelectedGame, this.app, this.emulator);
                    }
                    catch (Exception e)
                    {
                        Root.Logging.PublishIgnoredException(e);
                    }
                }

                // Data is reloaded first so the play date and count are written onto the current
                // copy of the game, not the one the launch started with.
                Root.DataManager.ReloadIfNeeded();

                var freshGame = this.SelectedGame;
                // When the game is no longer in the data, nothing is recorded and the sidebar is
                // rebuilt instead.
                if (Root.DataManager.Games.ContainsKey(freshGame.Id))
                {
                    // If the stored entry is not a Game, the cast yields null and no statistics
                    // are saved.
                    freshGame = Root.DataManager.Games[freshGame.Id] as Game;
                    if (freshGame != null)
                    {
                        freshGame.LastPlayedDate = DateTime.Now;
                        ++freshGame.PlayCount;
                        GameTimeTracker.Start(freshGame);
                        Root.DataManager.Save();
                    }
                }
                else
                {
                    App.MainViewModel.SideBarViewModel.Repopulate();
                }
            }
            else
            {
                // Errors are shown on the UI thread at Input priority after the startup window is
                // closed.
                Threading.Invoke(() =>
                {
                    if (view != null)
                        view.CloseAndDispose();

                    MessageBoxManager.ShowError(error);
                }, DispatcherPriority.Input);
            }
        }

        private void LaunchAdditionalApplication()
        {
            var view = MainStartupView.Instance;
            this.lastProgressReportedTime = DateTime.Now;
            String error = null;
            // Unset settings default to false, except ExitDosBox, which defaults to true.
            error = this.app.Launch(
                Root.DataManager.Settings.ShowCommands.HasValue && Root.DataManager.Settings.ShowCommands.Value,
                Root.DataManager.Settings.ExitDosBox.HasValue ? Root.DataManager.Settings.ExitDosBox.Value : true,
                Root.DataManager.Settings.PauseBeforeCommands.HasValue ? Root.DataManager.Settings.PauseBeforeCommands.Value : false,
                Root.DataManager.Settings.PauseBeforeExit.HasValue && Root.DataManager.Settings.PauseBeforeExit.Value,
                this.SelectedGame, false, this.UpdateProgress, (DateTime?)this.timeDisplayed.AddMilliseconds((double)this.minimumStartupScreenDisplayTime), () => view?.IsAborted ?? true, this.aggressiveWindowHiding ? this.loadDelay : 0, skipDependencyCheck: this.skipDependencyCheck);

            if (String.IsNullOrEmpty(error))
            {
                if (this.OnProcessLaunched != null)
                    this.OnProcessLaunched();

                foreach (var gameLauncher in Root.GameLaunchingPlugins.Values)
                {
                    try
                    {
                        // The emulator reported to plugins comes from the main view model, not
                        // from this view model's field.
                        gameLauncher.OnAfterGameLaunched(this.SelectedGame, this.app, App.MainViewModel.EmulatorBeingRun);
                    }
                    catch (Exception e)
                    {
                        Root.Logging.PublishIgnoredException(e);
                    }
                }

                // Ids and the incremented counts are captured before the background reload. For
                // example, a game played 4 times gets 5 written onto the reloaded copy.
                var cloneId = this.app.Id;
                var gameId = this.app.GameId;
                var playCount = Root.DataManager.Games[this.app.GameId].PlayCount + 1;
                var playCount2 = this.app.PlayCount + 1;
                Root.DataManager.BackgroundReloadSave(delegate
                {
                    GameBase freshGame;
                    // Manual additional applications are never counted.
                    if (Root.DataManager.Games.TryGetValue(gameId, out freshGame) && !this.app.IsManual())
                    {
                        freshGame.LastPlayedDate = DateTime.Now;
                        freshGame.PlayCount = playCount;

                        var freshClone = freshGame.AdditionalApplications.FirstOrDefault(a => a.Id == cloneId);
                        // When the application is not found in the reloaded game, only the game's
                        // play time is tracked.
                        if (freshClone == null)
                        {
                            GameTimeTracker.Start(freshGame);
                        }
                        else
                        {
                            freshClone.LastPlayed = DateTime.Now;
                            freshClone.PlayCount = playCount2;
                            GameTimeTracker.Start(freshGame, freshClone);
                        }
                    }
                });
            }
            else
            {
                Threading.Invoke(() =>
                {
                    if (view != null)
                        view.CloseAndDispose();

                    MessageBoxManager.ShowError(error);
                }, DispatcherPriority.Input);
            }
        }

        private void PlayGame()
        {
            var view = MainStartupView.Instance;
            this.lastProgressReportedTime = DateTime.Now;
            String error = null;
            // Same defaults as above, written differently: ShowCommands false, ExitDosBox true,
            // both pause settings false.
            error = this.SelectedGame.Play(Root.DataManager.Settings.ShowCommands.HasValue ? Root.DataManager.Settings.ShowCommands.Value : false, !Root.DataManager.Settings.ExitDosBox.HasValue || Root.DataManager.Settings.ExitDosBox.Value, Root.DataManager.Settings.PauseBeforeCommands.HasValue && Root.DataManager.Settings.PauseBeforeCommands.Value, Root.DataManager.Settings.PauseBeforeExit.HasValue && Root.DataManager.Settings.PauseBeforeExit.Value, Root.DataManager, this.UpdateProgress, (DateTime?)this.timeDisplayed.AddMilliseconds((double)this.minimumStartupScreenDisplayTime), () => view?.IsAborted ?? true, this.aggressiveWindowHiding ? this.loadDelay : 0, skipDependencyCheck: this.skipDependencyCheck);

            if (String.IsNullOrEmpty(error))
            {
                if (this.OnProcessLaunched != null)
                    this.OnProcessLaunched();

                foreach (var gameLauncher in Root.GameLaunchingPlugins.Values)
                {
                    try
                    {
                        gameLauncher.OnAfterGameLaunched(this.SelectedGame, this.app, App.MainViewModel.EmulatorBeingRun);
                    }
                    catch (Exception e)
                    {
                        Root.Logging.PublishIgnoredException(e);
                    }
                }

                Root.DataManager.ReloadIfNeeded();

                var freshGame = this.SelectedGame;
                if (Root.DataManager.Games.ContainsKey(freshGame.Id))
                {
                    freshGame = Root.DataManager.Games[freshGame.Id] as Game;
                    // Statistics are recorded only for games that run through DOSBox, ScummVM or a
                    // non-empty application path.
                    if (freshGame != null && (freshGame.UseDosBox || freshGame.UseScummVm || !String.IsNullOrEmpty(freshGame.ApplicationPath)))
                    {
                        // An additional application whose full path matches the game's own counts
                        // as being played as well. freshClone may be null, and the tracker is then
                        // given no application.
                        var freshClone = freshGame.AdditionalApplications.FirstOrDefault(a => FileHelper.GetFullPath(a.ApplicationPath) == FileHelper.GetFullPath(freshGame.ApplicationPath));

                        if (freshClone != null)
                        {
                            freshClone.LastPlayed = DateTime.Now;
                            ++freshClone.PlayCount;
                        }
                        freshGame.LastPlayedDate = DateTime.Now;
                        ++freshGame.PlayCount;
                        GameTimeTracker.Start(freshGame, freshClone);
                        Root.DataManager.Save();
                    }
                }
                else
                {
                    App.MainViewModel.SideBarViewModel.Repopulate();
                }
            }
            else
            {
                Threading.Invoke(() =>
                {
                    if (view != null)
                        view.CloseAndDispose();

                    MessageBoxManager.ShowError(error);
                }, DispatcherPriority.Input);
            }
        }
    }
}
