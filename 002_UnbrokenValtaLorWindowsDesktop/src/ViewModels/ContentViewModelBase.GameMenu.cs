using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    // What the games shown (boxes, list) offer with the mouse and keys: the right-click menu of the selected games, a double-click plays one, Delete deletes them.
    public abstract partial class ContentViewModelBase
    {
        private readonly PlayGameCommand m_PlayGameCommand = new PlayGameCommand();

        /// <summary>Deletes the selected games (the views' Delete key).</summary>
        public ICommand DeleteSelectedGamesCommand { get; } = new DeleteSelectedGamesCommand();

        /// <summary>The menu of the selected games: play, edit, playlists, ROM files, metadata, install and the game plugins; null when none is selected.</summary>
        public ContextMenu GetGameMenu()
        {
            var games = SelectedItems.Select(i => i.Game).Where(g => g != null).ToList();
            if (games.Count == 0)
            {
                return null;
            }

            var game = games[0];
            var menu = new ContextMenu();
            AddMenuItem(menu, Strings.LabelPlayGame, null, "Ctrl+P", true, (s, e) => App.MainViewModel.PlayGame(game));
            if (games.Count == 1)
            {
                foreach (var app in GetLaunchableApps(game).Where(a => !InstallAppMenuAction.IsInstallable(a)))
                {
                    AddMenuItem(menu, app.Name, app.GetIconImage(game), null, true, (s, e) => App.MainViewModel.PlayGame(game, app));
                }

                AddInstallItems(menu, game);
            }

            menu.Items.Add(new Separator());
            AddMenuItem(menu, Strings.LabelEditEllipsis, null, "Ctrl+E", true, (s, e) => new EditMenuAction(games).OnSelect());
            AddMenuItem(menu, Strings.LabelDelete, null, "Del", true, (s, e) => new DeleteMenuAction(games).OnSelect());
            var playlists = AddMenuItem(menu, Strings.LabelAddToPlaylist);
            foreach (var playlist in Root.DataManager.Playlists.Values.Where(p => !p.AutoPopulate).OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase).ToList())
            {
                AddMenuItem(playlists, playlist.Name, null, null, true, (s, e) => new AddToPlaylistMenuAction(games, playlist.Name).OnSelect());
            }

            if (playlists.Items.Count > 0)
            {
                playlists.Items.Add(new Separator());
            }

            AddMenuItem(playlists, Strings.LabelNewPlaylistEllipsis, null, null, true, (s, e) => new AddToPlaylistMenuAction(games, null).OnSelect());
            AddMenuItem(menu, Strings.LabelResetPlayCount, null, null, true, (s, e) => new ResetPlayCountMenuAction(games).OnSelect());
            AddMenuItem(menu, Strings.LabelResetLastPlayed, null, null, true, (s, e) => new ResetLastPlayedMenuAction(games).OnSelect());
            menu.Items.Add(new Separator());
            AddMenuItem(menu, Strings.LabelCopyRomFilesToFolderEllipsis, null, null, true, (s, e) => new CopyRomFilesToFolderMenuAction(games).OnSelect());
            AddMenuItem(menu, Strings.LabelChangeRomsFolderPath, null, null, true, (s, e) => new ChangeRomsFolderPathMenuAction().OnSelect());
            AddMenuItem(menu, Strings.LabelDownloadMetadataAndMediaEllipsis, null, null, true, (s, e) => new DownloadMetadataAndMediaMenuAction(games).OnSelect());
            AddMenuItem(menu, Strings.LabelCombineGames, null, "Ctrl+Shift+C", games.Count > 1, (s, e) => new CombineGamesMenuAction(games).OnSelect());
            AddMenuItem(menu, Strings.LabelExpandGames, null, "Ctrl+Shift+E", true, (s, e) => new ExpandGamesMenuAction(games).OnSelect());
            var retroArch = games.Count == 1 ? RetroArchNetplay.FindRetroArch(game) : null;
            if (retroArch != null)
            {
                AddMenuItem(menu, Strings.LabelRetroArchNetplayEllipsis, null, null, true, (s, e) => new RetroArchNetplayMenuAction(game, retroArch).OnSelect());
            }

            var plugins = Root.GameMenuItemPlugins.Values.ToList();
            if (plugins.Count > 0)
            {
                menu.Items.Add(new Separator());
            }

            foreach (var plugin in plugins)
            {
                AddMenuItem(menu, plugin.GetType().Name, null, null, true, (s, e) => new GamePluginSelectedMenuAction(games, plugin).OnSelect());
            }

            return menu;
        }

        /// <summary>The menu the view opens where it was right-clicked (or at the focused item for the menu key): the game menu on a game, else none.</summary>
        protected virtual ContextMenu GetContextMenu(ItemsControl items, DependencyObject source) =>
            ItemsControl.ContainerFromElement(items, source) != null ? GetGameMenu() : null;

        // the installs and uninstalls that the game details offer for the game and its store versions
        private static void AddInstallItems(ItemsControl menu, Game game)
        {
            foreach (var app in GetLaunchableApps(game))
            {
                var version = Regex.Match(app.Name ?? string.Empty, string.Format(Strings.LabelPlayVersion, "(?<name>.*)"));
                var name = version.Success ? version.Groups["name"].Value.Trim() : app.Name;
                if (InstallAppMenuAction.IsInstallable(app))
                {
                    AddMenuItem(menu, string.Format(Strings.LabelInstallVersionFormatEllipsis, name), app.GetIconImage(game), null, InstallAppMenuAction.CanInstall(app, out _), (s, e) => InstallAppMenuAction.Install(app));
                }
                else if (UninstallAppMenuAction.IsUninstallable(app))
                {
                    AddMenuItem(menu, string.Format(Strings.LabelUninstallVersionEllipsis, name), app.GetIconImage(game), null, UninstallAppMenuAction.CanUninstall(app, out _), (s, e) => UninstallAppMenuAction.Uninstall(app));
                }
            }

            if (game.Installed == false && !InstallMonitor.IsMonitoring(game) && StoreInstallLinks.GetInstallLink(game.ApplicationPath, game.GogAppId) != null)
            {
                AddMenuItem(menu, Strings.LabelInstallEllipsis, null, null, true, (s, e) => InstallGameMenuAction.Install(game));
            }
            else if (UninstallGameMenuAction.IsUninstallable(game))
            {
                AddMenuItem(menu, Strings.LabelUninstallEllipsis, "Uninstall.png", null, UninstallGameMenuAction.CanUninstall(game, out _), (s, e) => UninstallGameMenuAction.Uninstall(game));
            }
        }

        private static List<AdditionalApplication> GetLaunchableApps(Game game) =>
            game.AdditionalApplications.Cast<AdditionalApplication>().Where(a => a.GetIsLaunchableWithinValtaLor()).OrderBy(a => a.GetDefactoId()).ToList();

        private void OnItemsContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var items = (ItemsControl)sender;
            var menu = e.OriginalSource is DependencyObject source ? GetContextMenu(items, source) : null;
            if (menu == null)
            {
                e.Handled = true;
                return;
            }

            // The menu set here is the one that opens (the view gives the list an empty one, so that it opens at all).
            items.ContextMenu = menu;
        }

        private void OnItemsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.OriginalSource is DependencyObject source
                && ItemsControl.ContainerFromElement((ItemsControl)sender, source) is FrameworkElement container
                && container.DataContext is ItemViewModelBase item && item.Game != null)
            {
                e.Handled = true;
                m_PlayGameCommand.Execute(item.Game);
            }
        }
    }
}
