/*
 * Runs a wizard that imports games from an Epic Games library and adds them to the data manager.
 * OnSelect refuses to start while another working process is shown, unless that process is only
 * the bulk image queue. ShowImportWizard builds the wizard and, once it is confirmed, stops that
 * queue and queues a background job. The job takes the prepared task from the game-select page and
 * hands it to ImportGames, which turns each Epic operation into a game. FinishImport then asks
 * about cancellation or errors before it adds, saves and reports the games. Cancellation is read
 * from the shared working view model at several checkpoints, and the image queue is restarted once
 * the import ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ValtaLor.Identifiers;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Desktop.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Menu action that drives the Epic Games import. It declares no fields, so each selection
    /// builds a fresh wizard and task.
    /// </summary>
    public class ImportEpicGamesMenuAction : WorkingMenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A visible working panel blocks the import, except when the panel belongs to the
                // bulk image queue. That queue is stopped after the wizard is confirmed.
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                ShowImportWizard();
            }
        }

        /// <summary>
        /// Static entry point that runs the same checks and wizard as a menu selection, on a new
        /// instance.
        /// </summary>
        public static void Go()
        {
            new ImportEpicGamesMenuAction().OnSelect();
        }

        private void ShowImportWizard()
        {
            // Pages are listed in display order, and the platform page is seeded with "Windows".
            // The game-select page is looked up by type after the dialog closes to fetch the
            // prepared task, so it has to stay in this list.
            var wizard = new WizardViewModel(
                Strings.LabelImportEpicGamesWizard,
                new BitmapImage(new Uri("pack://application:,,,/WpfResources/EpicGames.png")),
                System.Windows.ResizeMode.CanResizeWithGrip,
                new List<WizardPageViewModelBase>
                {
                    new WizardTextPageViewModel(
                        Strings.MessageWelcomeImportEpicGamesWizard,
                        Strings.MessageWelcomeDescriptionImportEpicGamesWizard,
                        addFinishButton: false),
                    new ImportWizardPlatformSelectViewModel("Windows"),
                    new EpicGamesImportMetadataOptionsViewModel(),
                    new ImportWizardImageTypesViewModel(GetImageTypeDefaults()),
                    new ImportWizardEmuMoviesViewModel(),
                    new EpicGamesImportCustomOptionsViewModel(),
                    new EpicGamesImportParseViewModel(),
                    new EpicGamesImportGameSelectViewModel(),
                    new EpicGamesImportNoGamesFoundViewModel(),
                    new EpicGamesImportNoAccessViewModel()
                });

            Threading.Invoke(() =>
            {
                // A null or false dialog result, meaning the wizard was not finished, leaves
                // everything untouched.
                if (new WindowManager().ShowDialog(wizard).GetValueOrDefault())
                {
                    if (BulkImageDownloader.ProcessingQueue)
                    {
                        // The image queue is halted for the duration of the import. It is resumed
                        // through ImageDownloaderHelp.ProcessQueue after the import succeeds or
                        // fails.
                        BulkImageDownloader.StopProcessingQueue();
                        App.MainViewModel.WorkingViewModel.Hide();
                    }

                    App.MainViewModel.WorkingViewModel
                        .ShowIndeterminate(Strings.LabelInitializingImportProcess);

                    Threading.Queue(() =>
                    {
                        Thread.Sleep(100);

                        var pageViewModelBase = wizard.GetPage<EpicGamesImportGameSelectViewModel>();
                        // A missing page or a null task ends the job here without importing
                        // anything.
                        var task = pageViewModelBase?.GetTask();
                        if (task == null)
                            return;

                        try
                        {
                            ImportGames(task);
                        }
                        catch (Exception ex)
                        {
                            // After a failed import, FinishImport is skipped, so nothing collected
                            // in task.Games is added to the data manager. The sidebar is reloaded,
                            // the panel hidden and the image queue restarted.
                            Threading.Invoke(() => MessageBoxManager.ShowError(string.Format(
                                CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, ex.Message)));
                            App.MainViewModel.SideBarViewModel.Repopulate(reloadGames: true);
                            App.MainViewModel.WorkingViewModel.Hide();
                            ImageDownloaderHelp.ProcessQueue();
                            return;
                        }

                        Thread.Sleep(100);
                        FinishImport(task);

                        // Only runs the image queue when something was queued, for example the
                        // EmuMovies media queued at the end of ImportGames.
                        if (BulkImageDownloader.RequiresProcessing)
                        {
                            App.MainViewModel.WorkingViewModel
                                .ShowIndeterminate(Strings.LabelInitializingProcess);
                            ImageDownloaderHelp.ProcessQueue();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Builds the wizard's image-type checklist as name/selected pairs. Standard types are
        /// added first, skipping integration-specific ones. Four Epic types follow, each defaulting
        /// to selected when no saved setting exists. The list ends with the theme video option
        /// taken from settings.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeDefaults()
        {
            var defaults = new List<KeyValuePair<string, bool>>();

            foreach (string name in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(name))
                {
                    defaults.Add(new KeyValuePair<string, bool>(name, 
                        Root.DataManager.ShouldSelectImageType(name)));
                }
            }

            defaults.Add(new KeyValuePair<string, bool>("Epic Games Background",
                Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Background", out var backgroundType)
                    ? backgroundType.IsDefault : true));

            defaults.Add(new KeyValuePair<string, bool>("Epic Games Screenshot",
                Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Screenshot", out var screenshotType)
                    ? screenshotType.IsDefault : true));

            defaults.Add(new KeyValuePair<string, bool>("Epic Games Poster",
                Root.DataManager.ImageTypeSettings.TryGetValue("Epic Games Poster", out var posterType)
                    ? posterType.IsDefault : true));

            // The label shown comes from Strings, but the saved setting is looked up under the key
            // "Clear Logo".
            defaults.Add(new KeyValuePair<string, bool>(Strings.LabelEpicGamesClearLogo,
                Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo", out var logoType)
                    ? logoType.IsDefault : true));

            defaults.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo,
                Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));


            return defaults.ToArray();
        }

        /// <summary>
        /// Prepares the shared lookups first, then builds one game per Epic operation into
        /// task.Games. It never touches the data manager's game list; FinishImport does that. When
        /// skipDbUpdate is true, only the metadata download is skipped, and ForcePopulate still
        /// runs when SearchLocalDb is set.
        /// </summary>
        internal void ImportGames(EpicGamesImportTask task, bool skipDbUpdate = false)
        {
            string sourceUrl = null;
            Dictionary<string, List<string>> gameThemeGames = null;

            try
            {
                if (task.DownloadBigBoxCinematixGameThemeVideo)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(
                        Strings.MessageSearchingForBigBoxCinematixVideos);

                    // The first argument is null unless AssetTransformerProxy() returns true, in
                    // which case it is the Graphing id as a string. sourceUrl is passed by ref,
                    // may be set by the call, and is forwarded to every GetGame call.
                    gameThemeGames = LocalDb.GetGameThemeVideosList(
                        !BroadcasterObserverID.AssetTransformerProxy() ? null : Root.Graphing.Id.ToString(),
                        ref sourceUrl);
                }
            }
            catch (Exception ex)
            {
                // A failed theme video search is recorded as a task error and leaves
                // gameThemeGames null; the import still continues.
                App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                    string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorSearchingForBigBoxCinematixVideos, ex.Message));
            }

            if (task.SearchLocalDb)
            {
                if (LocalDbWindows.NeedsUpdate && !skipDbUpdate)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(
                        Strings.MessageRefreshingLocalMetadata);
                    try
                    {
                        LocalDbWindows.DownloadUpdate(
                            progress =>
                            {
                                // Past 98% the download is shown as indeterminate rather than as a
                                // bar. For example, 0.5 reports half of 1, while 0.99 switches to
                                // the indeterminate message.
                                if (progress > 0.98)
                                {
                                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(
                                        Strings.MessageRefreshingLocalMetadata);
                                }
                                else
                                {
                                    App.MainViewModel.WorkingViewModel.ReportProgress(
                                        progress, 1, Strings.MessageRefreshingLocalMetadata);
                                }
                            }, () => App.MainViewModel.WorkingViewModel.Cancelled, true);
                    }
                    catch (Exception ex)
                    {
                        // A failed metadata refresh is recorded as an error, and the import goes
                        // on with whatever local data ForcePopulate loads.
                        App.MainViewModel.WorkingViewModel.AddError(task.Errors,
                            string.Format(CultureInfo.CurrentCulture,
                                Strings.ErrorMetadataOutdated, ex.Message));
                    }
                }

                // Cancellation is checked both right after the refresh and again before the loop.
                // The second check also covers imports that do not search the local database.
                if (App.MainViewModel?.WorkingViewModel?.Cancelled == true)
                {
                    task.Cancelled = true;
                    return;
                }

                LocalDb.ForcePopulate();
            }

            if (App.MainViewModel?.WorkingViewModel?.Cancelled == true)
            {
                task.Cancelled = true;
                return;
            }

            var processedItems = 0;
            // The total counts every operation in every region, including the non-Epic ones
            // skipped below. Because processedItems is incremented before that skip, progress
            // still reaches the total. For example, regions with 3 and 2 operations give a total
            // of 5 and steps 1 to 5.
            var totalItemsToImport = task.Operations.Sum(o => o.Value.Count);
            task.AdditionalAppsCreated = 0;

            HashSet<string> installedGameIds = new HashSet<string>();
            try
            {
                // If the installed list cannot be read, the empty set stays in place and every
                // game is marked as not installed.
                installedGameIds = Epic.GetInstalledGameIds();
            }
            catch
            {
            }

            foreach (var dictionaryItem in task.Operations)
            {
                var region = dictionaryItem.Key;
                var operations = dictionaryItem.Value;

                foreach (var operation in operations)
                {
                    ++processedItems;

                    if (!(operation is EpicGamesImportOperation epicOperation))
                        continue;

                    if (App.MainViewModel?.WorkingViewModel?.Cancelled == true)
                    {
                        task.Cancelled = true;
                        return;
                    }

                    App.MainViewModel?.WorkingViewModel?.ReportProgress(processedItems,
                        totalItemsToImport, string.Format(
                            CultureInfo.CurrentCulture, Strings.MessageImporting, operation.Name));

                    try
                    {
                        // An empty EmuMovies result list is passed, and a null game adds nothing.
                        // Installed is set from whether the Epic id appears in the installed set.
                        var game = GetGame(
                            epicOperation, task, new List<EmuMoviesSearchResult>(), region, gameThemeGames, sourceUrl);
                        if (game != null)
                        {
                            game.Installed = installedGameIds.Contains(epicOperation.EpicGameId);
                            task.Games.Add(game);
                        }
                    }
                    catch (Exception ex)
                    {
                        // One failing operation is logged under its file name, and the loop moves
                        // on to the next operation.
                        App.MainViewModel?.WorkingViewModel?.AddError(
                            task.Errors, string.Format(CultureInfo.CurrentCulture,
                                Strings.ErrorCouldNotImportGame,
                                Path.GetFileName(operation.FilePath),
                                ex.Message));
                    }
                }
            }

            if (task.EmuMoviesMediaTypes.Count > 0)
            {
                // EmuMovies media is queued only when media types were chosen, limited by
                // MediaLimit, for the games built above.
                BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
            }
        }

        /// <summary>
        /// Decides whether the built games are kept. A cancelled import with no games is dropped. A
        /// cancelled import with games asks the user, defaulting to Yes. Any errors are shown in a
        /// form that can discard everything. Dropping only reloads the sidebar and hides the panel,
        /// so no game is added or saved.
        /// </summary>
        private static void FinishImport(object state)
        {
            // state must be an EpicGamesImportTask; any other object makes this cast throw.
            var task = (EpicGamesImportTask)state;

            if (task.Cancelled)
            {
                if (task.Games.Count != 0)
                {
                    var dr = MessageBoxResult.None;
                    Threading.Invoke(() => { dr = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, yesNoDefault: MessageBoxResult.Yes); });

                    if (dr == MessageBoxResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(reloadGames: true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
                else
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(reloadGames: true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            if (task.Errors.Count > 0)
            {
                using (var form = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred,
                    Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray()))
                {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(reloadGames: true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
            }

            // The data is reloaded if needed before adding. TryAdd leaves an existing game with
            // the same Id in place, and null entries are skipped.
            Root.DataManager.ReloadIfNeeded();
            foreach (var game in task.Games)
            {
                if (game != null)
                {
                    Root.DataManager.Games.TryAdd(game.Id, game);
                }
            }

            // Cloud sync and save run before the sidebar reloads, so the sidebar shows the saved
            // state.
            Root.DataManager.SyncCloudData(syncRemoves: true, syncFavorites: true);
            Root.DataManager.Save(true);
            App.MainViewModel.SideBarViewModel.Repopulate(reloadGames: true);
            App.MainViewModel.WorkingViewModel.Hide();

            Threading.PriorityQueue(() =>
            {
                // The longer message is used when any additional apps or updated records exist.
                // For example, 10 games with 0 apps and 0 updates gives the short message with 10.
                // The count is task.Games.Count, so it includes games whose Id was already
                // present.
                if (task.AdditionalAppsCreated > 0 || task.RecordsUpdated > 0)
                {
                    Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesAppsUpdatesImportedSuccessfullyDownloadingMedia, task.Games.Count, task.AdditionalAppsCreated, task.RecordsUpdated)));
                }
                else
                {
                    Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture,
                        Strings.MessageGamesImportedSuccessfullyDownloadingMedia, task.Games.Count)));
                }
            });
        }
    }
}
