/*
 * Removes the selected games, either from the current playlist only or from the whole library,
 * after confirmation prompts, and can also delete their ROM files on disk when the settings allow
 * it. OnSelect reads the sidebar filter to choose which prompts to show. It then hands the library
 * changes to Threading.Queue, where data is reloaded if needed, each game is removed, an ignore
 * key is recorded in IgnoredGameIds, empty platforms are dropped and no longer watched, and the
 * data is saved and the sidebar repopulated. With one game, the files are deleted before queuing.
 * With several, they are deleted inside the queued work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Menu action whose Games collection, passed through to MenuActionBase, holds the games to
    /// delete.
    /// </summary>
    public class DeleteMenuAction
        : MenuActionBase
    {
        public DeleteMenuAction(IEnumerable<Game> games)
            : base(games)
        { }

        /// <summary>
        /// Each return before Threading.Queue is reached leaves the library's game list untouched.
        /// A playlist-only removal saves and repopulates at once instead of queuing.
        /// </summary>
        public override void OnSelect()
        {
            // The wait cursor covers the prompts and, with a single game, the file deletions that
            // run here before queuing.
            using (new WaitCursor())
            {
                string filterType = App.MainViewModel.SideBarViewModel.SelectedFilterType;
                // The filter value is treated as a playlist name only when the filter type is
                // Playlists.
                string selectedPlaylist = App.MainViewModel.SideBarViewModel.SelectedFilterValue;
                // Materialized once so the count, the indexing and the queued closures all use the
                // same list, even if Games is a lazy query.
                var games = Games.ToList();

                //games cannot be removed from automatically populated playlists
                if(filterType == FilterTypes.Playlists)
                {
                    // Playlists are matched by Name, and the first match wins if names repeat.
                    var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == selectedPlaylist);
                    // An auto-populated playlist blocks the action before any prompt, so its games
                    // cannot be deleted from the library from this view either.
                    if(playlist != null && playlist.AutoPopulate)
                    {
                        MessageBoxManager.ShowError(Strings.ErrorGamesCannotBeDeletedFromAutomaticallyPopulatedPlaylists);
                        return;
                    }
                }

                // Only exactly one game takes this path; a count of zero or of several goes to the
                // else branch.
                if (games.Count == 1)
                {
                    // Three-way prompt that defaults to Cancel. Cancel aborts, No removes the game
                    // from the playlist only, and Yes removes it from the playlist and then goes
                    // on to delete it from the library.
                    if (filterType == FilterTypes.Playlists && !string.IsNullOrEmpty(selectedPlaylist))
                    {
                        //confirm deleting from playlist
                        var result = MessageBoxManager.PromptYesNoCancel(string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.MessageGameRemoveFromPlaylist,
                            games[0].Title,
                            selectedPlaylist), MessageBoxResult.Cancel);
                        if (result == MessageBoxResult.Cancel) { return; }
                        // The playlist is looked up again after the prompt. A null result shows an
                        // error and stops.
                        var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == selectedPlaylist);
                        if (playlist != null)
                        {
                            // This runs for both Yes and No, so Yes also takes the game out of the
                            // playlist before the library deletion.
                            playlist.RemoveGame(games[0]);
                            if (result == MessageBoxResult.No)
                            {
                                // For No, the playlist change is persisted and the sidebar
                                // refreshed here, and the library is left as it is.
                                Root.DataManager.Save();
                                App.MainViewModel.SideBarViewModel.Repopulate(true);
                                return;
                            }
                        }
                        else
                        {
                            MessageBoxManager.ShowError(Strings.ErrorPlaylistNoLongerExists);
                            return;
                        }
                    }
                    else
                    {
                        // Outside a playlist view, only an explicit Yes continues; the default
                        // answer is No.
                        if (MessageBoxManager.PromptYesNo(string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.MessageDeleteAreYouSure,
                            games[0].Title),
                            MessageBoxResult.No) != MessageBoxResult.Yes) { return; }
                    }
                    // Any unexpected exception in the ROM deletion is logged and ignored, so the
                    // library removal below still runs.
                    try
                    {
                        // ROM deletion is offered only when the setting is on, the game has both a
                        // path and an emulator id, and the resolved path exists as a file or a
                        // directory.
                        if (Root.DataManager.Settings.AllowDeletingRoms
                            && !String.IsNullOrEmpty(games[0].ApplicationPath)
                            && !String.IsNullOrEmpty(games[0].EmulatorId)
                            && (File.Exists(FileHelper.GetFullPath(games[0].ApplicationPath))
                                || Directory.Exists(FileHelper.GetFullPath(games[0].ApplicationPath))
                            )
                        )
                        {
                            if (MessageBoxManager.PromptYesNo(
                                Strings.MessageDeleteRomFile,
                                MessageBoxResult.No) == MessageBoxResult.Yes)
                            {
                                try
                                {
                                    // A directory is deleted recursively; any other path is
                                    // deleted as a file.
                                    if (Directory.Exists(FileHelper.GetFullPath(games[0].ApplicationPath)))
                                    {
                                        Directory.Delete(FileHelper.GetFullPath(games[0].ApplicationPath), true);
                                    }
                                    else
                                    {
                                        File.Delete(FileHelper.GetFullPath(games[0].ApplicationPath));
                                    }
                                }
                                catch
                                {
                                    // On failure, OK goes on to the additional applications and
                                    // Cancel ends OnSelect, skipping the library removal as well.
                                    if (MessageBoxManager.ShowErrorOkCancel(string.Format(
                                        CultureInfo.CurrentCulture,
                                        Strings.ErrorCouldNotDeleteFileBecause,
                                        games[0].ApplicationPath)) == MessageBoxResult.Cancel)
                                    {
                                        return;
                                    }
                                }
                            }

                            // This is asked even if the main ROM prompt was declined, as long as
                            // the outer ROM conditions held. Only additional applications flagged
                            // UseEmulator count.
                            List<AdditionalApplicationBase> appsWithEmulator = games[0].AdditionalApplications.Where(a => a.UseEmulator).ToList();
                            if (appsWithEmulator.Count > 0 && MessageBoxManager.PromptYesNo(
                                Strings.MessageDeleteAdditionalAppRoms,
                                MessageBoxResult.No) == MessageBoxResult.Yes)
                            {
                                foreach (AdditionalApplicationBase app in appsWithEmulator)
                                {
                                    try
                                    {
                                        // Same file-or-directory choice as for the main ROM,
                                        // tested in the reverse order.
                                        if (!Directory.Exists(FileHelper.GetFullPath(app.ApplicationPath)))
                                        {
                                            File.Delete(FileHelper.GetFullPath(app.ApplicationPath));
                                        }
                                        else
                                        {
                                            Directory.Delete(FileHelper.GetFullPath(app.ApplicationPath), true);
                                        }
                                    }
                                    catch
                                    {
                                        // Cancel ends OnSelect and leaves the game in the library;
                                        // OK moves on to the next application.
                                        if (MessageBoxManager.ShowErrorOkCancel(string.Format(
                                            CultureInfo.CurrentCulture,
                                            Strings.ErrorCouldNotDeleteFileBecause,
                                            app.ApplicationPath)) == MessageBoxResult.Cancel)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }

                    // The library changes run through Threading.Queue, and the closure captures
                    // the materialized games list.
                    Threading.Queue(() =>
                    {
                        // Reloading first makes the removal and the save below work on current
                        // data.
                        Root.DataManager.ReloadIfNeeded();

                        //remove the game from the library
                        if(Root.DataManager.Games.ContainsKey(games[0].Id))
                        {
                            DataManagerBase.MarkGamePlatformChanged(games[0]);

                            // The TryRemove result is discarded because ContainsKey has just
                            // confirmed the key.
                            _ = Root.DataManager.Games.TryRemove(games[0].Id, out var removedGame);
                            // IgnoredGameIds stores keys with null values. TryAdd's result is
                            // discarded, so a key that is already present stays as it is.
                            string ignoreGameIdString = GetIgnoreString(games[0]);
                            if (ignoreGameIdString != null)
                            {
                                _ = Root.DataManager.IgnoredGameIds.TryAdd(ignoreGameIdString, null);
                            }

                            // Ignore keys are recorded only for entries of the concrete
                            // AdditionalApplication type; other AdditionalApplicationBase entries
                            // are skipped.
                            if (games[0].AdditionalApplications != null)
                            {
                                foreach (AdditionalApplicationBase additionalApplication in games[0].AdditionalApplications)
                                {
                                    if (additionalApplication is AdditionalApplication appToDelete)
                                    {
                                        ignoreGameIdString = GetIgnoreString(appToDelete);
                                        if (ignoreGameIdString != null)
                                        {
                                            _ = Root.DataManager.IgnoredGameIds.TryAdd(ignoreGameIdString, null);
                                        }
                                    }
                                }
                            }

                            //remove any platforms that no longer have games
                            foreach (string platform in Root.DataManager.RemoveEmptyPlatforms())
                            {
                                // RemoveEmptyPlatforms returns the platforms it removed, and
                                // directory monitoring stops for each of them.
                                App.GameDirectoryMonitor.StopWatching(platform);
                            }

                            // Data is saved only when the game was actually in the library, but
                            // the sidebar below is repopulated either way.
                            Root.DataManager.Save();
                        }

                        App.MainViewModel.SideBarViewModel.Repopulate(true);
                    });
                }
                else
                {
                    //confirm deleting multiples from playlist
                    if (filterType == FilterTypes.Playlists && !string.IsNullOrEmpty(selectedPlaylist))
                    {
                        // Same three-way prompt as the single-game path, with the game count in
                        // place of the title.
                        var result = MessageBoxManager.PromptYesNoCancel(string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.MessageGamesRemoveFromPlaylist,
                            games.Count,
                            selectedPlaylist), MessageBoxResult.Cancel);
                        if (result == MessageBoxResult.Cancel) { return; }
                        var playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == selectedPlaylist);
                        if (playlist != null)
                        {
                            // This runs for Yes and No alike; No stops after saving the playlist.
                            playlist.RemoveGames(games);
                            if (result == MessageBoxResult.No)
                            {
                                Root.DataManager.Save();
                                App.MainViewModel.SideBarViewModel.Repopulate(true);
                                return;
                            }
                        }
                        else
                        {
                            MessageBoxManager.ShowError(Strings.ErrorPlaylistNoLongerExists);
                            return;
                        }
                    }
                    else
                    {
                        // Only an explicit Yes continues; the default answer is No.
                        if (MessageBoxManager.PromptYesNo(string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.MessageDeleteMultipleAreYouSure,
                            games.Count),
                            MessageBoxResult.No) != MessageBoxResult.Yes) { return; }
                    }

                    bool anyEmulator = false;
                    bool deleteRoms = false;
                    bool deleteAdditionalAppsRoms = false;

                    // For example, three games where only one has an EmulatorId set anyEmulator to
                    // true, and the ROM prompts are then asked for the whole batch.
                    if (games.Any(game => !string.IsNullOrEmpty(game.EmulatorId)))
                    {
                        anyEmulator = true;
                    }

                    // Unlike the single-game path, no path is checked before prompting, and the
                    // additional-application prompt is asked only after a Yes to the ROM prompt.
                    if (Root.DataManager.Settings.AllowDeletingRoms && anyEmulator)
                    {
                        if (MessageBoxManager.PromptYesNo(
                            Strings.MessageDeleteRomFiles,
                            MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            deleteRoms = true;
                        }

                        if (deleteRoms && MessageBoxManager.PromptYesNo(
                            Strings.MessageDeleteAdditionalAppRoms,
                            MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            deleteAdditionalAppsRoms = true;
                        }
                    }

                    // File deletion and library removal both happen here, game by game, inside the
                    // queued work.
                    Threading.Queue(() =>
                    {
                        Root.DataManager.ReloadIfNeeded();
                        foreach (Game game in games)
                        {
                            try
                            {
                                // Only plain files are deleted in this path. A path that exists
                                // only as a directory fails File.Exists and stays on disk.
                                if (deleteRoms
                                    && !String.IsNullOrEmpty(game.ApplicationPath)
                                    && !String.IsNullOrEmpty(game.EmulatorId)
                                    && File.Exists(FileHelper.GetFullPath(game.ApplicationPath))
                                    )
                                {
                                    try
                                    {
                                        File.Delete(FileHelper.GetFullPath(game.ApplicationPath));
                                    }
                                    catch (Exception ex)
                                    {
                                        // Cancel returns from the queued work and skips the
                                        // remaining games, RemoveEmptyPlatforms, Save and
                                        // Repopulate. Games already removed from Games earlier in
                                        // the loop stay removed in memory.
                                        if (MessageBoxManager.ShowErrorOkCancel(string.Format(
                                            CultureInfo.CurrentCulture,
                                            Strings.ErrorCouldNotDeleteFile,
                                            game.ApplicationPath,
                                            ex.Message)) == MessageBoxResult.Cancel)
                                        {
                                            return;
                                        }
                                    }
                                }

                                if (deleteAdditionalAppsRoms)
                                {
                                    // File.Delete is called for each UseEmulator application
                                    // without first checking whether the path exists or is a
                                    // directory.
                                    List<AdditionalApplicationBase> appsWithEmulator = game.AdditionalApplications.Where(a => a.UseEmulator).ToList();
                                    foreach (AdditionalApplicationBase app in appsWithEmulator)
                                    {
                                        try
                                        {
                                            File.Delete(FileHelper.GetFullPath(app.ApplicationPath));
                                        }
                                        catch
                                        {
                                            if (MessageBoxManager.ShowErrorOkCancel(string.Format(
                                                CultureInfo.CurrentCulture,
                                                Strings.ErrorCouldNotDeleteFileBecause,
                                                app.ApplicationPath)) == MessageBoxResult.Cancel)
                                            {
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged and ignored, so the game is still removed from the
                                // library below.
                                Root.Logging.PublishIgnoredException(ex);
                            }

                            //remove the game from the library
                            DataManagerBase.MarkGamePlatformChanged(game);
                            // MarkGamePlatformChanged above runs even when the game is no longer
                            // in Games, unlike in the single-game path.
                            if(Root.DataManager.Games.ContainsKey(game.Id))
                            {
                                _ = Root.DataManager.Games.TryRemove(game.Id, out var removedGame);
                                // Ignore keys are recorded the same way as in the single-game
                                // path.
                                string ignoreGameIdString = GetIgnoreString(game);
                                if (ignoreGameIdString != null)
                                {
                                    _ = Root.DataManager.IgnoredGameIds.TryAdd(ignoreGameIdString, null);
                                }

                                if (game.AdditionalApplications != null)
                                {
                                    foreach (AdditionalApplicationBase additionalApplication in game.AdditionalApplications)
                                    {
                                        if (additionalApplication is AdditionalApplication appToDelete)
                                        {
                                            ignoreGameIdString = GetIgnoreString(appToDelete);
                                            if (ignoreGameIdString != null)
                                            {
                                                _ = Root.DataManager.IgnoredGameIds.TryAdd(ignoreGameIdString, null);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //remove any platforms that no longer have games
                        foreach (string platform in Root.DataManager.RemoveEmptyPlatforms())
                        {
                            // This runs once after the whole batch, so a platform emptied by any
                            // of the games is dropped here.
                            App.GameDirectoryMonitor.StopWatching(platform);
                        }

                        // The batch is saved once, and then the sidebar is rebuilt.
                        Root.DataManager.Save();

                        App.MainViewModel.SideBarViewModel.Repopulate(true);
                    });
                }
            }
        }

        /// <summary>
        /// Static entry point that maps the content view's selected items to their games. The
        /// null-conditional chain passes null to the constructor when any link in it is missing.
        /// </summary>
        public static void Go()
        {
            new DeleteMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.Select(i => i.Game)).OnSelect();
        }

        public static string GetIgnoreString(Game game)
        {
            var gogAppId = game?.GogAppId;
            if (!string.IsNullOrWhiteSpace(gogAppId))
            {
                return $"gog://{gogAppId}";
            }

            var originAppId = game?.OriginAppId;
            if (!string.IsNullOrWhiteSpace(originAppId))
            {
                return $"ea://{originAppId}";
            }

            if (game?.ApplicationPath?.Contains("://") == true)
            {
                return game.ApplicationPath;
            }

            return null;
        }

        /// <summary>
        /// Applies the same rules and order as the Game overload to an additional application.
        /// </summary>
        public static string GetIgnoreString(AdditionalApplication app)
        {
            var gogAppId = app?.GogAppId;
            if (!string.IsNullOrWhiteSpace(gogAppId))
            {
                return $"gog://{gogAppId}";
            }

            var originAppId = app?.OriginAppId;
            if (!string.IsNullOrWhiteSpace(originAppId))
            {
                return $"ea://{originAppId}";
            }

            if (app?.ApplicationPath?.Contains("://") == true)
            {
                return app.ApplicationPath;
            }

            return null;
        }
    }
}
