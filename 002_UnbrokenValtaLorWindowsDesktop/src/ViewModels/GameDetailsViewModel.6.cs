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
        private sealed partial class nm
        {
            internal void LoadExtendedDetails()
            {
                m_ComparatorGlobal.Game.UpdateGameSaves();
                foreach (ItemViewModelBase item in App.MainViewModel.ContentViewModel.Items.Where(fieldGlobal ?? (fieldGlobal = IsItemOfGame)))
                {
                    item.Refresh();
                }

                if (Root.DataManager.Settings.DownloadMameCommunityHighScores && m_ComparatorGlobal.Game.GetIsMameGame() && !string.IsNullOrWhiteSpace(m_ComparatorGlobal.Game.ApplicationPath))
                {
                    string romName = Path.GetFileNameWithoutExtension(m_ComparatorGlobal.Game.ApplicationPath);
                    if (Root.DataManager.Settings.ShowDetailMameAllTimeCommunityLeaderboard || Root.DataManager.Settings.ShowDetailMameYearlyCommunityLeaderboard || Root.DataManager.Settings.ShowDetailMameMonthlyCommunityLeaderboard || Root.DataManager.Settings.ShowDetailMameWeeklyCommunityLeaderboard)
                    {
                        if (m_ComparatorGlobal.Game.HasMameHighScoreSupport)
                        {
                            m_ComparatorGlobal.HighScoresSupportedVisibility = Visibility.Visible;
                            m_ComparatorGlobal.HighScoresNotSupportedVisibility = Visibility.Collapsed;
                        }
                        else
                        {
                            m_ComparatorGlobal.HighScoresNotSupportedVisibility = Visibility.Visible;
                            m_ComparatorGlobal.HighScoresSupportedVisibility = Visibility.Collapsed;
                        }
                    }
                    if (Root.DataManager.Settings.ShowDetailMameAllTimeCommunityLeaderboard)
                    {
                        m_ComparatorGlobal.PopulateTopMameLeaderboard(romName);
                    }
                    if (Root.DataManager.Settings.ShowDetailMameYearlyCommunityLeaderboard)
                    {
                        m_ComparatorGlobal.PopulateTopMameLeaderboardYearly(romName);
                    }
                    if (Root.DataManager.Settings.ShowDetailMameMonthlyCommunityLeaderboard)
                    {
                        m_ComparatorGlobal.PopulateTopMameLeaderboardMonthly(romName);
                    }
                    if (Root.DataManager.Settings.ShowDetailMameWeeklyCommunityLeaderboard)
                    {
                        m_ComparatorGlobal.LoadMameLeaderboardWeekly(romName);
                    }
                }
            }

            internal bool IsItemOfGame(ItemViewModelBase item)
            {
                return item.Game == m_ComparatorGlobal.Game;
            }

            internal void InitializeVisuals()
            {
                m_ComparatorGlobal.CompleteBrush = _ContextGlobal.Completed ? new SolidColorBrush(Color.FromRgb(0, 187, 0)) : m_ComparatorGlobal.ForegroundBrush;
                m_ComparatorGlobal.FavoriteBrush = _ContextGlobal.Favorite ? new SolidColorBrush(Color.FromRgb(187, 0, 11)) : m_ComparatorGlobal.ForegroundBrush;
                m_ComparatorGlobal.BackgroundBrush = m_ExporterGlobal ?? new SolidColorBrush(Color.FromArgb((byte)Root.DataManager.Settings.BoxBackgroundOpacity, 0, 0, 0));
            }
        }

        private sealed class DetailsWindowLauncher
        {
            public Game game;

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

        private sealed class GameMenuHandlers
        {
            public Game game;

            internal void OnInstallClick(object sender, RoutedEventArgs args)
            {
                InstallGameMenuAction.Install(game);
            }

            internal void OnPlayClick(object sender, RoutedEventArgs args)
            {
                App.MainViewModel.PlayGame(game, null, null, null);
            }

            internal void OnPlayMenuClick(object sender, RoutedEventArgs args)
            {
                App.MainViewModel.PlayGame(game, null, null, null);
            }

            internal void OnEditClick(object sender, RoutedEventArgs args)
            {
                Root.DataManager.ReloadIfNeeded();
                if (!Root.DataManager.Games.ContainsKey(game.Id))
                {
                    MessageBoxManager.ShowError(Unbroken.ValtaLor.Properties.Strings.ErrorSelectedGameNoLongerExists);
                    App.MainViewModel.SideBarViewModel.Repopulate(false, false, null, false);
                    return;
                }
                Threading.PriorityQueue(QueueEditDialog);
            }

            internal void QueueEditDialog()
            {
                Threading.Invoke(ShowEditDialog, DispatcherPriority.Input);
            }

            internal void ShowEditDialog()
            {
                AddEditGameViewModel viewModel = new AddEditGameViewModel(game, false, true);
                new WindowManager().ShowDialog(viewModel, null, null);
            }

            internal void OnViewDetailsClick(object sender, RoutedEventArgs args)
            {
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
