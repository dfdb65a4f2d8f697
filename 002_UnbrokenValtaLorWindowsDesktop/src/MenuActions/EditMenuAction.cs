/*
 * Starts editing of the games selected in the content view. Several games go to the bulk editor
 * and a single game goes to the add/edit dialog. Before either, the data store is reloaded if
 * needed and each selected id is checked against it. A missing id shows an error and repopulates
 * the sidebar instead of editing. In both paths the game details view is replaced with a new view
 * model before the editor opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class EditMenuAction : MenuActionBase
    {
        public EditMenuAction(IEnumerable<Game> games)
            : base(games)
        {
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A null or empty selection does nothing: Count() on a null Games gives null, and
                // null > 0 is false.
                if (this.Games?.Count() > 0)
                {
                    if (this.Games?.Count() > 1)
                    {
                        // Reload first so that the existence checks below see the current data
                        // file.
                        Root.DataManager.ReloadIfNeeded();
                        var gameIds = new List<string>();
                        foreach (var selectedGame in this.Games)
                        {
                            // Stops at the first missing game, so no bulk edit runs if any
                            // selected game has been removed.
                            if (Root.DataManager.Games.ContainsKey(selectedGame.Id) == false)
                            {
                                MessageBoxManager.ShowError(Properties.Strings.ErrorOneSelectedGameNoLongerExists);
                                App.MainViewModel.SideBarViewModel.Repopulate();

                                return;
                            }

                            gameIds.Add(selectedGame.Id);
                        }

                        App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                        App.MainViewModel.UpdateContentBackgroundImage();
                        App.MainViewModel.UpdateContentBackgroundImage();

                        // When the bulk editor completes, the callback repopulates the sidebar
                        // with both flags true and ignores the games list it receives.
                        BulkEditMenuAction.Go(
                            gameIds,
                            delegate (List<Game> games)
                            {
                                App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                            });

                        return;
                    }

                    // Exactly one game is selected here. First cannot throw because Count was
                    // above zero, and a null entry just returns.
                    var game = this.Games?.First();
                    if (game == null)
                    {
                        return;
                    }

                    // Cause the data file to be updated if needed.

                    Root.DataManager.ReloadIfNeeded();

                    if (Root.DataManager.Games.ContainsKey(game.Id) == true)
                    {
                        Music.Stop();

                        // The current background brush is carried into the new details view model
                        // that replaces the current one.
                        var brush = App.MainViewModel.GameDetailsViewModel?.BackgroundBrush;

                        // Show the Edit Game form.

                        App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel(null, brush);
                        App.MainViewModel.UpdateContentBackgroundImage();

                        // The edit dialog opens from a delegate queued through
                        // Threading.PriorityQueue and run via Threading.Invoke, not directly
                        // inside this method.
                        Threading.PriorityQueue(delegate
                        {
                            Threading.Invoke(
                                delegate
                                {
                                    // The game is read from the data store again when the delegate
                                    // runs, rather than reusing the selected instance.
                                    var viewModel = new AddEditGameViewModel((Game)Root.DataManager.Games[game.Id]);
                                    var windowManager = new Caliburn.Micro.WindowManager();

                                    windowManager.ShowDialog(viewModel);
                                });
                        });
                    }
                    else
                    {
                        MessageBoxManager.ShowError(Properties.Strings.ErrorSelectedGameNoLongerExists);
                        App.MainViewModel.SideBarViewModel.Repopulate();
                    }
                }
            }
        }

        public static void Go()
        {
            // Passes the Game of each selected item. If the main view model, content view model or
            // selection is null, null is passed and OnSelect does nothing.
            new EditMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.Select(i => i.Game)).OnSelect();
        }
    }
}
