/*
 * Launches one game from a menu command and records the play. OnSelect passes three gates
 * (emulator configured, dependencies, startup screen) before Game.Play runs under a wait cursor.
 * On success it notifies plugins, reloads the data manager, bumps counters on the reloaded game,
 * starts play-time tracking and saves; on failure it shows the returned message.
 */
using System;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class PlayGameMenuAction : MenuActionBase
    {
        readonly bool _skipDependencyCheck;
        public PlayGameMenuAction(Game game, bool skipDependencyCheck = false)
            : base(game)
        {
            _skipDependencyCheck = skipDependencyCheck;
        }
        public override void OnSelect()
        {
            // A null game or a null emulator id makes this test false, so the launch continues.
            if ((Game?.EmulatorId?.Equals(Guid.Empty.ToString()) ?? false))
            {
                Root.ApplicationSpecific.ShowEmulatorNotConfiguredMessage(Game);
                return;
            }

            // Launch stops only when the check is not skipped, a dependency is missing and the
            // application hook says to stop.
            if (!_skipDependencyCheck &&
                !EmulatorDependencies.HasAllRequiredDependencies(Game) && 
                Root.ApplicationSpecific.ShouldStopForMissingDependencies(Game))
            {
                return;
            }

            // True means the startup screen took over the launch, so nothing below runs.
            if (StartupViewModel.TryShow(Game, null, _skipDependencyCheck))
                return;

            // Three of the nullable settings count as false unless set to true, while the exit
            // flag defaults to true when unset.
            using (new WaitCursor())
            {
				// Execute
				var failure = Game.Play(Root.DataManager.Settings.ShowCommands == true, Root.DataManager.Settings.ExitDosBox ?? true, 
                    Root.DataManager.Settings.PauseBeforeCommands == true, Root.DataManager.Settings.PauseBeforeExit == true, 
                    Root.DataManager, ignoreEmulatorStdWindow: true);
                // Null or empty means success; any other text is the error message to show.
                if (string.IsNullOrEmpty(failure))
                {
					// NOTIFY LISTENERS THAT A GAME WAS LAUNCHED
					foreach (var plugin in Root.GameLaunchingPlugins.Values)
					{
						// A plugin that throws is only logged, so the other plugins and the
						// statistics update still run.
						try
						{
							plugin.OnAfterGameLaunched(Game, null, App.MainViewModel.EmulatorBeingRun);
						}
						catch (Exception ex)
						{
							Root.Logging.PublishIgnoredException(ex);
						}
					}

                    // Reload the manager again if it has been modified (as in the case of a game with file browsing enabled)
                    Root.DataManager.ReloadIfNeeded();

                    // See if the game is still present in the manager
                    if (Root.DataManager.Games.ContainsKey(Game.Id))
                    {
                        // The reload may replace game objects, so counters are changed on the
                        // manager's current instance; an entry that is not a Game gives null and
                        // nothing is recorded.
                        Game = Root.DataManager.Games[Game.Id] as Game;

                        // Ignore if the game is null
                        if (Game != null)
                        {
                            // If not ignored...
                            if (Game.UseDosBox || Game.UseScummVm || !String.IsNullOrEmpty(Game.ApplicationPath))
                            {
                                // An additional application whose path resolves to the same full
                                // path as the game's is counted too and handed to the tracker.
                                var matchingAdditionalAppConfig = Game.AdditionalApplications.FirstOrDefault(MatchesGameApplicationPath);
                                if (matchingAdditionalAppConfig != null)
                                {
                                    matchingAdditionalAppConfig.LastPlayed = DateTime.Now;
                                    matchingAdditionalAppConfig.PlayCount++;
                                }
                                Game.LastPlayedDate = DateTime.Now;
                                Game.PlayCount++;

                                // Start tracking play time
                                GameTimeTracker.Start(Game, matchingAdditionalAppConfig);

                                Root.DataManager.Save(false);
                            }
                        }
                    }
                    else
                    {
                        // The game vanished in the reload, so the side bar is rebuilt instead of
                        // recording a play.
                        App.MainViewModel.SideBarViewModel.Repopulate();
                    }
                }
                else
                {
                    MessageBoxManager.ShowError(failure);
                }
            }
        }

        public static void Go()
        {
            // With no selection this yields null, which is what reaches PlayGame.
            App.MainViewModel.PlayGame((App.MainViewModel?.ContentViewModel?.SelectedItems)?.FirstOrDefault()?.Game);
        }

        private bool MatchesGameApplicationPath(AdditionalApplicationBase app)
        {
            return FileHelper.GetFullPath(app.ApplicationPath) == FileHelper.GetFullPath(Game.ApplicationPath);
        }
    }
}
