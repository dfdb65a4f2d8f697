/*
 * Deletes a platform after the user confirms, and optionally deletes its games' media files. A
 * queued task does the work while a modal progress dialog is shown. For each matching game, the
 * task records ignore strings, removes the game, gathers its media paths, deletes the platform's
 * XML file, and then deletes the gathered files. The task closes the dialog when it ends. Only
 * after that does OnSelect remove the platform, set the change flags, stop directory watching,
 * save the data and repopulate the sidebar.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using AdditionalApplication = Unbroken.ValtaLor.Windows.Data.AdditionalApplication;
using Game = Unbroken.ValtaLor.Windows.Data.Game;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;
using Platform = Unbroken.ValtaLor.Windows.Data.Platform;
using Window = System.Windows.Window;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class DeletePlatformMenuAction
        : MenuActionBase
    {
        private readonly Platform _platform;
        private readonly Window _parentWindow;

        public DeletePlatformMenuAction(Platform platform, Window parentWindow = null)
        {
            _platform = platform;
            _parentWindow = parentWindow;
        }
        /// <summary>
        /// Resolves the platform by name through the data manager. If no platform is found,
        /// OnSelect returns at once and nothing changes.
        /// </summary>
        public DeletePlatformMenuAction(string platformName, Window parentWindow = null)
            : this(Root.DataManager.GetPlatform(platformName), parentWindow) { }

        public override void OnSelect()
        {
            if (_platform == null)
                return;

            string message = string.Format(
                CultureInfo.CurrentCulture,
                Strings.MessageDeletePlatformWarning,
                _platform.Name);
            // Both branches show the same confirmation. When a parent window is given, the box is
            // owned by it. A No answer ends the action with no changes.
            if (_parentWindow != null)
            {
                if (
                    MessageBoxManager.PromptYesNo(_parentWindow, message, MessageBoxResult.No) ==
                    MessageBoxResult.No)
                {
                    return;
                }
            }
            else if (MessageBoxManager.PromptYesNo(message, MessageBoxResult.No) == MessageBoxResult.No)
            {
                return;
            }

            // Media is deleted only when the answer to this second prompt is Yes.
            bool deleteMedia;
            if (_parentWindow == null)
            {
                deleteMedia =
                    MessageBoxManager.PromptYesNo(
                        Strings.MessageWouldYouLikeToDeletePlatformMedia,
                        MessageBoxResult.No) == MessageBoxResult.Yes;
            }
            else
            {
                deleteMedia =
                MessageBoxManager.PromptYesNo(
                    _parentWindow,
                    Strings.MessageWouldYouLikeToDeletePlatformMedia,
                        MessageBoxResult.No) == MessageBoxResult.Yes;
            }
            var filesToDelete = new List<string>();
            var imageTypes = ImageTypes.GetList();
            var videoTypes = VideoTypes.GetList();
            // Takes a snapshot of the matching games before any removal, so removing entries from
            // Games inside the loop does not disturb this enumeration. The platform name is
            // matched case-insensitively, so a game on "snes" matches platform "SNES".
            List<Game> games =
                Root.DataManager.Games.Values.Where(
                    game => game is Game && game.Platform.Equals(_platform.Name, StringComparison.OrdinalIgnoreCase)).
                    Select(game => (Game)game)
                    .ToList();
            bool deleting = true;
            // ProgressValue starts at -1, so the first increment in the loop shows 0.
            var displayProgress = new ProgressDialogViewModel(
                Strings.LabelDeletingMedia,
                Strings.LabelScanningFiles, true, true) { IsIndeterminate = false, ProgressMax = games.Count, ProgressValue = -1 };
            // Any attempt to close the dialog marks it cancelled and disables the Cancel button.
            // The close is refused while deleting is true, so the game-removal loop always runs to
            // the end. Cancelling only stops the gathering and deleting of media.
            displayProgress.Closing += args =>
            {
                displayProgress.Cancelled = true;
                displayProgress.CancelEnabled = false;
                args.Cancel = deleting;
            };
            // The modal ShowDialog below blocks OnSelect until this work calls Close on the
            // dialog.
            Threading.PriorityQueue(() =>
            {
                try
                {
                foreach (Game game in games)
                {
                    displayProgress.ProgressValue += 1;
                    // Ignore strings are recorded for the game and for each of its additional
                    // applications. TryAdd leaves an existing key in place.
                    string ignoreString = DeleteMenuAction.GetIgnoreString(game);
                    if (ignoreString != null)
                        Root.DataManager.IgnoredGameIds.TryAdd(ignoreString, null);
                    foreach (var addApp in game.AdditionalApplications)
                    {
                        ignoreString = DeleteMenuAction.GetIgnoreString(addApp as AdditionalApplication);
                        if (ignoreString != null)
                            Root.DataManager.IgnoredGameIds.TryAdd(ignoreString, null);
                    }
                    GameBase garbage;
                    Root.DataManager.Games.TryRemove(game.Id, out garbage);
                    // The game has already been removed at this point. Declining media, or
                    // cancelling, skips only the gathering of its files.
                    if (!deleteMedia || displayProgress.Cancelled)
                        continue;
                    string file = game.ManualPath;
                    if (!string.IsNullOrWhiteSpace(file))
                        filesToDelete.Add(file);
                    file = game.GetDefaultManualPath();
                    if (!string.IsNullOrWhiteSpace(file) && File.Exists(file))
                        filesToDelete.Add(file);
                    if (game.AdditionalApplications != null)
                    {
                        foreach (
                            string file2 in
                                game.AdditionalApplications.Where(app => !string.IsNullOrWhiteSpace(app.ApplicationPath)).
                                    Select(app => app.ApplicationPath)
                                )
                        {
                            // An additional application's path is kept only if its full directory
                            // equals the game's manuals folder and FileHelper reports it as a
                            // manual file.
                            if (!Path.GetDirectoryName(FileHelper.GetFullPath(file2)).Equals(
                                    FileHelper.GetFullPath(game.GetManualsFolder())))
                                continue;
                            if (FileHelper.IsManualFile(file2))
                                filesToDelete.Add(file2);
                        }
                    }
                    file = game.GetDefaultManualPath();
                    if (!string.IsNullOrWhiteSpace(file))
                        filesToDelete.Add(file);
                    file = game.MusicPath;
                    if (!string.IsNullOrWhiteSpace(file))
                        filesToDelete.Add(file);
                    file = game.GetDefaultMusicPath();
                    if (!string.IsNullOrWhiteSpace(file))
                        filesToDelete.Add(file);
                    // A null result from either path query adds nothing.
                    foreach (string imageType in imageTypes)
                        filesToDelete.AddRange(game.GetImageFilePaths(imageType, false, true) ?? new string[0]);
                    foreach (string videoType in videoTypes)
                        filesToDelete.AddRange(game.GetVideoFilePaths(videoType) ?? new string[0]);
                }
                // Clearing the flag lets the Closing handler allow the Close calls that follow.
                deleting = false;
                // Builds RootFolder\Data\Platforms\<name>.xml, where the name has been passed
                // through CoerceValidFileName.
                string platformFile = Path.Combine(NamingHelper.RootFolder, "Data", "Platforms",
                    NamingHelper.CoerceValidFileName(_platform.Name) + ".xml");
                if (File.Exists(platformFile))
                    File.Delete(platformFile);
                // File deletion runs only when media deletion was chosen, the dialog was not
                // cancelled and at least one path was gathered.
                if (deleteMedia && !displayProgress.Cancelled && filesToDelete.Count > 0)
                {
                    // Progress is reset for a second pass over the file list. For 10 paths it runs
                    // from 0 to 9 against a maximum of 10.
                    displayProgress.ProgressValue = -1;
                    displayProgress.ProgressMax = filesToDelete.Count;
                    displayProgress.TopText = Strings.LabelDeletingFiles;
                    foreach (string filePath in filesToDelete)
                    {
                        if (displayProgress.Cancelled)
                            break;
                        displayProgress.ProgressValue += 1;
                        // A path can be listed more than once. A later copy of a path already
                        // deleted fails this check and is skipped.
                        if (!File.Exists(filePath))
                            continue;
                        // A failure on one file is swallowed so the remaining files are still
                        // tried.
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch
                        {
                            // Just skip it for now
                        }
                    }
                    displayProgress.Close();
                    return;
                }
                displayProgress.Close();
                }
                catch
                {
                    // On any error the flag is cleared so the close is not refused. Closing lets
                    // ShowDialog return, and the exception is then rethrown.
                    deleting = false;
                    displayProgress.Close();
                    throw;
                }
            });
            var windowManager = new WindowManager();
            windowManager.ShowDialog(displayProgress);
            // These steps run once the dialog has closed, whether or not the media deletion was
            // cancelled.
            Root.DataManager.TryRemovePlatform(_platform);
            DataManagerBase.PlatformsChanged = true;
            Windows.Data.DataManager.ParentsChanged = true;
            App.GameDirectoryMonitor.StopWatching(_platform.Name);
            Root.DataManager.Save(false);
            App.MainViewModel.SideBarViewModel.Repopulate();
        }

        /// <summary>
        /// Convenience entry point that builds the action and runs it at once.
        /// </summary>
        public static void Go(Platform platform, Window parent = null)
        {
            new DeletePlatformMenuAction(platform, parent).OnSelect();
        }
        /// <summary>
        /// Same as the other Go overload, but looks the platform up by name; an unknown name does
        /// nothing.
        /// </summary>
        public static void Go(string platformName, Window parent = null)
        {
            new DeletePlatformMenuAction(platformName, parent).OnSelect();
        }
    }
}
