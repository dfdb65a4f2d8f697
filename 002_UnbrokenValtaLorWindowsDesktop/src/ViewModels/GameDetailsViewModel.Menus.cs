using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class GameDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Fetches the weekly leaderboard for a ROM name. A null or empty result returns early and
        /// leaves every property unchanged. Otherwise the list is shown and both high-score panels
        /// are collapsed, so only the leaderboard is displayed.
        /// </summary>
        private void LoadMameLeaderboardWeekly(string romName)
        {
            var mameLeaderboardWeekly = GamesDatabase.DownloadMameGameLeaderboardWeekly(romName);
            if (mameLeaderboardWeekly == null || mameLeaderboardWeekly.Count == 0)
                return;

            MameLeaderboardWeekly = mameLeaderboardWeekly;
            MameLeaderboardWeeklyVisibility = Visibility.Visible;
            HighScoresNotSupportedVisibility = Visibility.Collapsed;
            HighScoresSupportedVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds a popup listing every additional application that can launch within ValtaLor,
        /// ordered by GetDefactoId. Clicking an entry starts the game through that application by
        /// calling PlayGame on the main view model.
        /// </summary>
        private void ShowGameMenu(FrameworkElement parent)
        {
            var contextMenu = new ContextMenu();

            var additionalApps = Game.AdditionalApplications
                .Cast<AdditionalApplication>()
                .Where(w => w.GetIsLaunchableWithinValtaLor())
                .OrderBy(o => o.GetDefactoId());

            // Each lambda captures its own loop variable, because C# gives a foreach variable a
            // fresh copy per iteration. Every item therefore launches its own application, not the
            // last one in the list.
            foreach (var additionalApp in additionalApps.ToList())
            {
                ContentViewModelBase.AddMenuItem(contextMenu, additionalApp.Name, additionalApp.GetIconImage(Game), null, true, (sender2, args2) => App.MainViewModel.PlayGame(Game, additionalApp, null, null));
            }

            // Anchors below the caller's element, falling back to Wrapper. When both are null, the
            // menu opens at the mouse pointer instead.
            var target = parent ?? Wrapper;
            if (target == null)
            {
                contextMenu.Placement = PlacementMode.Mouse;
            }
            else
            {
                contextMenu.Placement = PlacementMode.Bottom;
                contextMenu.PlacementTarget = target;
            }

            contextMenu.IsOpen = true;
        }

        private void ShowAppMenu(FrameworkElement parent)
        {
            var contextMenu = new ContextMenu();

            var additionalApps = Game.AdditionalApplications
                .Cast<AdditionalApplication>()
                .Where(o => o.GetIsLaunchableWithinValtaLor())
                .OrderBy(o => o.GetDefactoId());

            foreach (var additionalApp in additionalApps.ToList())
            {
                // Lists only applications that are not installable. Installable ones appear as
                // install entries in the hamburger menu.
                if (!InstallAppMenuAction.IsInstallable(additionalApp))
                {
                    ContentViewModelBase.AddMenuItem(contextMenu, additionalApp.Name, additionalApp.GetIconImage(Game), null, true, (sender2, args2) => App.MainViewModel.PlayGame(Game, additionalApp, null, null));
                }
            }

            // The menu opens only when at least one entry was added, so no empty popup appears.
            if (!contextMenu.Items.IsEmpty)
            {
                // The anchor falls back from the given parent to the play button and then to
                // Wrapper.
                var target = parent ?? _playButton ?? Wrapper;
                if (target == null)
                {
                    contextMenu.Placement = PlacementMode.Mouse;
                }
                else
                {
                    contextMenu.Placement = PlacementMode.Bottom;
                    contextMenu.PlacementTarget = target;
                }

                contextMenu.IsOpen = true;
            }
        }

        private void ShowGameHamburgerMenu(FrameworkElement parent)
        {
            var contextMenu = new ContextMenu();

            // The null-conditional chain yields false only when AdditionalApplications exists and
            // is empty. That case goes to the whole-game uninstall branch below; a null Game or
            // collection, or a non-empty one, takes this branch.
            if (Game?.AdditionalApplications?.Any() != false)
            {
                var additionalApps = Game.AdditionalApplications.Cast<AdditionalApplication>().Where(o => o.GetIsLaunchableWithinValtaLor()).OrderBy(o => o.GetDefactoId());
                var installs = new List<KeyValuePair<string, AdditionalApplication>>();
                var uninstalls = new List<KeyValuePair<string, AdditionalApplication>>();
                
                foreach (var additionalApp in additionalApps.ToList())
                {
                    // Each application lands in at most one list. Installability is checked first,
                    // and continue skips the uninstall check.
                    if (InstallAppMenuAction.IsInstallable(additionalApp))
                    {
                        var header = additionalApp.Name;
                        // The localized play label is a format string. Inserting a named capture
                        // group into it turns it into a pattern that extracts the version name.
                        // For example, if the label were "Play {0}", the name "Play Deluxe" would
                        // capture "Deluxe" and be reformatted with the install label. With no
                        // match, the raw application name is kept.
                        var match = Regex.Match(header, string.Format(Strings.LabelPlayVersion, "(?<name>.*)"));
                        if (match.Success && match.Groups.TryGetValue("name", out var nameGroup))
                            header = string.Format(Strings.LabelInstallVersionFormatEllipsis, nameGroup.Value.Trim());

                        installs.Add(new KeyValuePair<string, AdditionalApplication>(header, additionalApp));
                        continue;
                    }

                    if (UninstallAppMenuAction.IsUninstallable(additionalApp))
                    {
                        var header = additionalApp.Name;
                        var match = Regex.Match(header, string.Format(Strings.LabelPlayVersion, "(?<name>.*)"));
                        if (match.Success && match.Groups.TryGetValue("name", out var nameGroup))
                            header = string.Format(Strings.LabelUninstallVersionEllipsis, nameGroup.Value.Trim());

                        uninstalls.Add(new KeyValuePair<string, AdditionalApplication>(header, additionalApp));
                        continue;
                    }
                }

                // Entries are sorted alphabetically by header. When CanInstall refuses, the item
                // is still added but disabled. SetShowOnDisabled is needed because WPF hides
                // tooltips on disabled elements by default, and the tooltip is what shows the
                // refusal reason.
                foreach (var pair in installs.OrderBy(pair => pair.Key).ToList())
                {
                    var isInstallable = InstallAppMenuAction.CanInstall(pair.Value, out var reason);
                    var item = ContentViewModelBase.AddMenuItem(contextMenu, pair.Key, pair.Value.GetIconImage(Game), null, isInstallable, (sender2, args2) => InstallAppMenuAction.Install(pair.Value));
                    if (!isInstallable)
                    {
                        ToolTipService.SetShowOnDisabled(item, true);
                        item.ToolTip = reason;
                    }
                }

                // At this point the menu holds only install entries. The separator therefore
                // appears only when both groups have entries.
                if (!contextMenu.Items.IsEmpty && uninstalls.Any())
                {
                    var separator = new Separator();
                    contextMenu.Items.Add(separator);
                }

                // Uninstall entries follow the same pattern as the install entries: sorted by
                // header, disabled with a reason tooltip when CanUninstall refuses.
                foreach (var pair in uninstalls.OrderBy(pair => pair.Key).ToList())
                {
                    var isUninstallable = UninstallAppMenuAction.CanUninstall(pair.Value, out var reason);
                    var item = ContentViewModelBase.AddMenuItem(contextMenu, pair.Key, pair.Value.GetIconImage(Game), null, isUninstallable, (sender2, args2) => UninstallAppMenuAction.Uninstall(pair.Value));
                    if (!isUninstallable)
                    {
                        ToolTipService.SetShowOnDisabled(item, true);
                        item.ToolTip = reason;
                    }
                } 
            }
            else
            {
                // With no additional applications, the whole game may be offered for uninstall.
                // The entry is offered only while neither an install nor an uninstall of it is
                // being monitored.
                if (!InstallMonitor.IsMonitoring(Game) && !UninstallMonitor.IsMonitoring(Game))
                {
                    if (UninstallGameMenuAction.IsUninstallable(Game))
                    {
                        var isUninstallable = UninstallGameMenuAction.CanUninstall(Game, out var reason);
                        var item = ContentViewModelBase.AddMenuItem(contextMenu, Strings.LabelUninstallEllipsis, "Uninstall.png", null, isUninstallable, OnUninstallGameClick, false, false);
                        if (!isUninstallable)
                        {
                            ToolTipService.SetShowOnDisabled(item, true);
                            item.ToolTip = reason;
                        }
                    }
                }
            }

            if (!contextMenu.Items.IsEmpty)
            {
                // Unlike the other menus, there is no Wrapper fallback here. A null parent and a
                // null hamburger button mean the menu is placed at the mouse.
                var target = parent ?? _hamburgerButton;
                if (target == null)
                {
                    contextMenu.Placement = PlacementMode.Mouse;
                }
                else
                {
                    contextMenu.Placement = PlacementMode.Bottom;
                    contextMenu.PlacementTarget = target;
                }

                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// After uninstalling, refreshes every content item view model bound to this same game. It
        /// then calls UpdateInstalled so this details view reflects the new state.
        /// </summary>
        private void OnUninstallGameClick(object sender, RoutedEventArgs args)
        {
            UninstallGameMenuAction.Uninstall(Game);
            var viewModels = App.MainViewModel.ContentViewModel.Items.Where(i => i.Game == Game);
            foreach (var itemViewModel in viewModels)
                itemViewModel.Refresh();
            UpdateInstalled();
        }

        /// <summary>
        /// Persists _starRating to the game held by the data manager, matched by Id. Game is
        /// replaced with that stored instance before the rating is set. If the lookup fails,
        /// nothing is saved locally or remotely.
        /// </summary>
        private void SaveStarRating()
        {
            if (Root.DataManager.Games.TryGetValue(Game.Id, out var game))
            {
                Game = (Game)game;
                game.StarRatingFloat = _starRating;
                // Only games linked to a database id are sent to the cloud, using the stored
                // authentication token and the settings Id.
                if (game.ValtaLorDbId.HasValue)
                {
                    GamesDatabase.SetStarRating(Root.DataManager.Settings.CloudAuthenticationToken, Root.DataManager.Settings.Id.ToString(), game.ValtaLorDbId.Value, _starRating);
                }
            }
        }

        private void RefreshAppearance(Brush background)
        {
            // A null brush falls back to the configured dark background colour with alpha 230 of
            // 255, about 90% opaque, so content behind shows faintly.
            BackgroundBrush = background ?? new SolidColorBrush(Color.FromArgb(230, Root.DataManager.Settings.DarkBackgroundColor.R, Root.DataManager.Settings.DarkBackgroundColor.G, Root.DataManager.Settings.DarkBackgroundColor.B));
        }
    }
}
