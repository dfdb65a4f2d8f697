/*
 * Loads and shows a game's details and wires up its menu commands. DetailsLoader first updates the
 * game's saves and refreshes every content item that shows the same game. Then, when settings
 * allow, it sets the high-score visibility flags and fills the chosen MAME community leaderboards
 * by ROM name. It also picks the completed, favorite and background brushes. DetailsWindowLauncher
 * and GameMenuHandlers each hold a game and open its details window through Threading.Invoke at
 * Input priority, and GameMenuHandlers also routes install, play and edit clicks, checking that
 * the game still exists before it opens the editor.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Path = System.IO.Path;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class GameDetailsViewModel : ViewModelBase
    {
        private sealed partial class DetailsLoader
        {
            internal void LoadExtendedDetails()
            {
                // Saves are updated first, and only then is each content item showing this game
                // refreshed.
                viewModel.Game.UpdateGameSaves();
                // The filter delegate is built from IsItemOfGame on first use and stored in
                // itemFilter, so later calls reuse the same delegate.
                foreach (ItemViewModelBase item in App.MainViewModel.ContentViewModel.Items.Where(itemFilter ?? (itemFilter = IsItemOfGame)))
                {
                    item.Refresh();
                }

                // Leaderboards are fetched only when downloads are enabled, the game counts as a
                // MAME game and its application path is not blank, because the ROM name comes from
                // that path.
                if (Root.DataManager.Settings.DownloadMameCommunityHighScores && viewModel.Game.GetIsMameGame() && !string.IsNullOrWhiteSpace(viewModel.Game.ApplicationPath))
                {
                    // The ROM name is the path's file name without its extension, so a path ending
                    // in "pacman.zip" gives "pacman".
                    string romName = Path.GetFileNameWithoutExtension(viewModel.Game.ApplicationPath);
                    // The supported and not-supported panels are toggled only if at least one
                    // leaderboard is set to show; otherwise both visibility values keep their
                    // current state.
                    if (Root.DataManager.Settings.ShowDetailMameAllTimeCommunityLeaderboard || Root.DataManager.Settings.ShowDetailMameYearlyCommunityLeaderboard || Root.DataManager.Settings.ShowDetailMameMonthlyCommunityLeaderboard || Root.DataManager.Settings.ShowDetailMameWeeklyCommunityLeaderboard)
                    {
                        if (viewModel.Game.HasMameHighScoreSupport)
                        {
                            viewModel.HighScoresSupportedVisibility = Visibility.Visible;
                            viewModel.HighScoresNotSupportedVisibility = Visibility.Collapsed;
                        }
                        else
                        {
                            viewModel.HighScoresNotSupportedVisibility = Visibility.Visible;
                            viewModel.HighScoresSupportedVisibility = Visibility.Collapsed;
                        }
                    }
                    // Each leaderboard period is loaded on its own setting, so any mix of
                    // all-time, yearly, monthly and weekly boards can appear.
                    if (Root.DataManager.Settings.ShowDetailMameAllTimeCommunityLeaderboard)
                    {
                        viewModel.PopulateTopMameLeaderboard(romName);
                    }
                    if (Root.DataManager.Settings.ShowDetailMameYearlyCommunityLeaderboard)
                    {
                        viewModel.PopulateTopMameLeaderboardYearly(romName);
                    }
                    if (Root.DataManager.Settings.ShowDetailMameMonthlyCommunityLeaderboard)
                    {
                        viewModel.PopulateTopMameLeaderboardMonthly(romName);
                    }
                    if (Root.DataManager.Settings.ShowDetailMameWeeklyCommunityLeaderboard)
                    {
                        viewModel.LoadMameLeaderboardWeekly(romName);
                    }
                }
            }

            internal bool IsItemOfGame(ItemViewModelBase item)
            {
                // Matches items whose Game equals the game being shown, compared with ==.
                return item.Game == viewModel.Game;
            }

            internal void InitializeVisuals()
            {
                // Completed and favorite markers get fixed green and red brushes; otherwise they
                // use the foreground brush.
                viewModel.CompleteBrush = game.Completed ? new SolidColorBrush(Color.FromRgb(0, 187, 0)) : viewModel.ForegroundBrush;
                viewModel.FavoriteBrush = game.Favorite ? new SolidColorBrush(Color.FromRgb(187, 0, 11)) : viewModel.ForegroundBrush;
                // A supplied background is used as is; failing that, the background is black with
                // alpha from the opacity setting, so 128 gives roughly half-transparent black.
                viewModel.BackgroundBrush = background ?? new SolidColorBrush(Color.FromArgb((byte)Root.DataManager.Settings.BoxBackgroundOpacity, 0, 0, 0));
            }
        }

        private sealed class DetailsWindowLauncher
        {
            public Game game;

            internal void QueueDetailsWindow()
            {
                // The details window is not opened directly but through Threading.Invoke at Input
                // dispatcher priority.
                Threading.Invoke(ShowDetailsWindow, DispatcherPriority.Input);
            }

            internal void ShowDetailsWindow()
            {
                GameDetailsWindowViewModel viewModel = new GameDetailsWindowViewModel(game);
                // ShowWindow opens a non-modal window, so the caller carries on at once.
                new WindowManager().ShowWindow(viewModel, null, null);
            }
        }

        private sealed class GameMenuHandlers
        {
            public Game game;

            internal void OnInstallClick(object sender, RoutedEventArgs args)
            {
                InstallGameMenuAction.Install(game);
            }

            internal void OnPlayClick(object sender, RoutedEventArgs args)
            {
                // Both play handlers pass only the game to PlayGame and leave the other three
                // arguments null.
                App.MainViewModel.PlayGame(game, null, null, null);
            }

            internal void OnPlayMenuClick(object sender, RoutedEventArgs args)
            {
                App.MainViewModel.PlayGame(game, null, null, null);
            }

            internal void OnEditClick(object sender, RoutedEventArgs args)
            {
                // Data is reloaded when needed before the lookup, so the existence check runs
                // against current data.
                Root.DataManager.ReloadIfNeeded();
                // If the game's Id is gone, an error is shown and the sidebar repopulated instead
                // of opening an editor on a missing game.
                if (!Root.DataManager.Games.ContainsKey(game.Id))
                {
                    MessageBoxManager.ShowError(Unbroken.ValtaLor.Properties.Strings.ErrorSelectedGameNoLongerExists);
                    App.MainViewModel.SideBarViewModel.Repopulate(false, false, null, false);
                    return;
                }
                // The editor is queued through Threading.PriorityQueue, which leads to
                // ShowEditDialog being invoked at Input priority.
                Threading.PriorityQueue(QueueEditDialog);
            }

            internal void QueueEditDialog()
            {
                Threading.Invoke(ShowEditDialog, DispatcherPriority.Input);
            }

            internal void ShowEditDialog()
            {
                AddEditGameViewModel viewModel = new AddEditGameViewModel(game, false, true);
                // ShowDialog is modal and blocks until the editor closes.
                new WindowManager().ShowDialog(viewModel, null, null);
            }

            internal void OnViewDetailsClick(object sender, RoutedEventArgs args)
            {
                // Follows the same queue-then-invoke path as editing, ending in a non-modal
                // details window.
                Threading.PriorityQueue(QueueDetailsWindow);
            }

            internal void QueueDetailsWindow()
            {
                Threading.Invoke(ShowDetailsWindow, DispatcherPriority.Input);
            }

            internal void ShowDetailsWindow()
            {
                GameDetailsWindowViewModel viewModel = new GameDetailsWindowViewModel(game);
                new WindowManager().ShowWindow(viewModel, null, null);
            }
        }
    }
}
