/*
 * Runs the EA games import: a wizard collects the options, then a background pass builds games and
 * merges them into the library. OnSelect opens the wizard only when no other working process
 * blocks it. When the wizard is accepted, ShowImportWizard takes an EaImportTask from the
 * game-select page and calls Run and then CompleteImport on a queued thread. Run fills the task's
 * Games and Errors lists, reports progress and checks cancellation between steps. CompleteImport
 * asks whether to keep the results after a cancel or errors, then adds and saves the games and
 * reports the counts.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using Application = System.Windows.Application;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImportEaGamesMenuAction : WorkingMenuActionBase
    {
        /// <summary>
        /// Takes the task as an object and casts it to EaImportTask. Each path that discards the
        /// results repopulates the sidebar and hides the working view before returning, so the UI
        /// never stays in its busy state.
        /// </summary>
        private static void CompleteImport(object state)
        {
            EaImportTask task = (EaImportTask)state;

            if (task.Cancelled)
            {
                // A cancelled run with no games has nothing worth keeping, so no prompt is shown.
                if (task.Games.Count == 0)
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }

                MessageBoxResult result = MessageBoxResult.None;

                // The prompt runs on the UI thread and writes its answer into the captured local.
                // Yes is the default, so a cancelled run keeps its partial games unless the user
                // refuses.
                Threading.Invoke(() => result = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes));

                if (result == MessageBoxResult.No)
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            // This check also runs after a cancelled run the user chose to keep, so the user can
            // be asked twice.
            if (task.Errors.Count > 0)
            {
                using ErrorsKeepForm form = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred, Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray());

                if (form.ShowDialog() == DialogResult.No)
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            // The reload runs before the merge, so the new games are added on top of whatever
            // ReloadIfNeeded loads.
            Root.DataManager.ReloadIfNeeded();

            foreach (Game game in task.Games)
            {
                // TryAdd is keyed by game Id, so a game whose Id already exists is skipped and the
                // existing entry is kept. Null entries are ignored.
                if (game != null)
                    Root.DataManager.Games.TryAdd(game.Id, game);
            }

            Root.DataManager.SyncCloudData(true, true);
            Root.DataManager.Save(true);

            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            App.MainViewModel.WorkingViewModel.Hide();

            // When the bulk image queue has pending work, the summary is queued at priority and
            // the queue starts processing; this wording also says media is downloading.
            if (BulkImageDownloader.RequiresProcessing)
            {
                Threading.PriorityQueue(() =>
                {
                    // The longer message is used when either extra count is nonzero. For example,
                    // 12 games with 0 apps and 0 updates gives the short message with 12, while 12
                    // games with 3 apps gives the long one.
                    if (task.AdditionalAppsCreated > 0 || task.RecordsUpdated > 0)
                        Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesAppsUpdatesImportedSuccessfullyDownloadingMedia, ((ImportTask)task).Games.Count, task.AdditionalAppsCreated, task.RecordsUpdated)));
                    else
                        Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia, ((ImportTask)task).Games.Count)));
                });
                ImageDownloaderHelp.ProcessQueue();
                return;
            }

            if (task.AdditionalAppsCreated > 0 || task.RecordsUpdated > 0)
            {
                Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesAppsUpdatesImportedSuccessfully, ((ImportTask)task).Games.Count, task.AdditionalAppsCreated, task.RecordsUpdated)));
                return;
            }

            Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfully, ((ImportTask)task).Games.Count)));
        }

        /// <summary>
        /// Builds the image-type checklist for the wizard as label and preselected pairs. Standard
        /// types, except the integration types, take their state from ShouldSelectImageType.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeOptions()
        {
            List<KeyValuePair<string, bool>> options = new List<KeyValuePair<string, bool>>();

            foreach (string key in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(key))
                    options.Add(new KeyValuePair<string, bool>(key, Root.DataManager.ShouldSelectImageType(key)));
            }

            // Each Origin type starts checked when it has no stored setting or its setting is the
            // default.
            options.Add(new KeyValuePair<string, bool>("Origin Background", !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Background", out ImageTypeSettings s1) || s1.IsDefault));
            options.Add(new KeyValuePair<string, bool>("Origin Screenshot", !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Screenshot", out ImageTypeSettings s2) || s2.IsDefault));
            options.Add(new KeyValuePair<string, bool>("Origin Poster", !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Poster", out ImageTypeSettings s3) || s3.IsDefault));
            // The label comes from the localized strings, but the settings lookup uses the "Clear
            // Logo" key.
            options.Add(new KeyValuePair<string, bool>(Strings.LabelOriginClearLogo, !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo", out ImageTypeSettings s4) || s4.IsDefault));
            options.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));

            return options.ToArray();
        }

        public static void Go()
        {
            new ImportEaGamesMenuAction().OnSelect();
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A visible working view blocks the wizard unless it belongs to the bulk image
                // queue, which is stopped once the wizard is confirmed.
                if (!App.MainViewModel.WorkingVisible || BulkImageDownloader.ProcessingQueue)
                    ShowImportWizard();
                else
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
            }
        }

        /// <summary>
        /// Runs on a queued background thread. Failures in single steps are added to the task's
        /// Errors and the run carries on. Cancellation sets the task's Cancelled flag and returns
        /// early, leaving whatever games were gathered so far.
        /// </summary>
        public void Run(EaImportTask task)
        {
            string offlineDBCollection = null;

            Dictionary<string, List<string>> bigBoxGameThemeVideos = null;

            try
            {
                if (task.DownloadBigBoxCinematixGameThemeVideo)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos, string.Empty);
                    // The graphing Id is passed only for a registered data manager, otherwise
                    // null. offlineDBCollection is filled by reference and later handed to
                    // GetGame.
                    bigBoxGameThemeVideos = LocalDb.GetGameThemeVideosList(PluginHelper.DataManager.IsRegistered ? Root.Graphing.Id.ToString() : null, ref offlineDBCollection);
                }
            }
            catch (Exception e)
            {
                // If the search fails, bigBoxGameThemeVideos stays null and the import goes on
                // without theme videos.
                App.MainViewModel.WorkingViewModel.AddError(((ImportTask)task).Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos, e.Message));
            }

            if (task.SearchLocalDb)
            {
                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);

                if (LocalDbWindows.NeedsUpdate)
                {
                    try
                    {
                        LocalDbWindows.DownloadUpdate(progress =>
                        {
                            // Progress above 0.98 switches the bar to indeterminate for the last
                            // stretch. The second callback lets the download stop when the working
                            // view is cancelled.
                            if (progress > 0.98)
                            {
                                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);
                            }
                            else
                            {
                                App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1, Strings.MessageRefreshingLocalMetadata, string.Empty);
                            }
                        }, () => App.MainViewModel.WorkingViewModel.Cancelled, true);
                    }
                    catch (Exception e)
                    {
                        // A failed metadata update is only recorded, and the import goes on with
                        // the metadata already stored.
                        App.MainViewModel.WorkingViewModel.AddError(((ImportTask)task).Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated, e.Message));
                    }
                }

                // Cancellation is checked before ForcePopulate, so a cancelled update skips
                // loading the local database.
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    ((ImportTask)task).Cancelled = true;
                    return;
                }

                LocalDb.ForcePopulate();
            }

            if (App.MainViewModel.WorkingViewModel.Cancelled)
            {
                ((ImportTask)task).Cancelled = true;
                return;
            }

            int progressValue = 0;

            // The maximum counts every operation on every platform. For example, platforms with 3
            // and 2 operations give 5, and progressValue reaches 5 because it goes up for each
            // operation, including ones that are skipped.
            int progressbarMaximum = ((ImportTask)task).Operations.Sum(o => o.Value.Count);

            task.AdditionalAppsCreated = 0;

            foreach (string platform in ((ImportTask)task).Operations.Keys)
            {
                foreach (ImportOperation importOperation in ((ImportTask)task).Operations[platform])
                {
                    progressValue++;

                    // Only EA operations are imported. Others still move the counter forward but
                    // produce no game.
                    if (importOperation is EaImportOperation operation)
                    {
                        if (App.MainViewModel.WorkingViewModel.Cancelled)
                        {
                            ((ImportTask)task).Cancelled = true;
                            return;
                        }

                        App.MainViewModel.WorkingViewModel.ReportProgress(progressValue, progressbarMaximum, string.Format(CultureInfo.CurrentCulture, Strings.MessageImporting, operation.Name), string.Empty);

                        try
                        {
                            // Each game gets its own empty EmuMovies result list. A null result
                            // adds nothing, and an exception affects only this operation.
                            Game game = GetGame(operation, task, new List<EmuMoviesSearchResult>(), platform, bigBoxGameThemeVideos, offlineDBCollection);

                            if (game != null)
                                ((ImportTask)task).Games.Add(game);
                        }
                        catch (Exception e)
                        {
                            App.MainViewModel.WorkingViewModel.AddError(((ImportTask)task).Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotImportDosGame, Path.GetFileName(operation.FilePath), e.Message));
                        }
                    }
                }
            }

            // EmuMovies media is only queued here for all gathered games, up to the task's media
            // limit. Processing starts later in CompleteImport or ShowImportWizard.
            if (((ImportTask)task).EmuMoviesMediaTypes.Count > 0)
                BulkImageDownloader.Queue(((ImportTask)task).MediaLimit, ((ImportTask)task).Games, ((ImportTask)task).EmuMoviesMediaTypes);
        }

        /// <summary>
        /// The pages are listed in the wizard's order, from the welcome text through to the
        /// no-access and no-games pages.
        /// </summary>
        private void ShowImportWizard()
        {
            WizardViewModel viewModel = new WizardViewModel(Strings.LabelImportEaGamesWizard, new BitmapImage(new Uri("pack://application:,,,/WpfResources/EA.png")), ResizeMode.CanResizeWithGrip,
            new List<WizardPageViewModelBase>
            {
                new WizardTextPageViewModel(Strings.MessageWelcomeImportEaGamesWizard, Strings.MessageWelcomeDescriptionImportEaWizard, centered: true),
                new ImportWizardPlatformSelectViewModel("Windows"),
                new EaImportMetadataOptionsViewModel(),
                new ImportWizardImageTypesViewModel(GetImageTypeOptions()),
                new ImportWizardEmuMoviesViewModel(),
                new EaImportCustomOptionsViewModel(),
                new EaImportAccountParseViewModel(),
                new EaImportGameSelectViewModel(),
                new EaImportNoAccessViewModel(),
                new EaImportNoGamesFoundViewModel(),
            });

            // The dialog is shown on the UI thread at Input priority. Only an accepted dialog, a
            // true result, starts the import.
            Threading.Invoke(() => {
                if (new WindowManager().ShowDialog(viewModel).GetValueOrDefault())
                {
                    // A running bulk image queue is stopped and its working view hidden, so the
                    // import's own status replaces it.
                    if (BulkImageDownloader.ProcessingQueue)
                    {
                        BulkImageDownloader.StopProcessingQueue();
                        App.MainViewModel.WorkingViewModel.Hide();
                    }

                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess, null);

                    // The import itself runs on a queued thread, so the UI stays responsive while
                    // Run reports progress.
                    Threading.Queue(() => {
                        Thread.Sleep(100);

                        // The task comes from the game-select page. When the page or its task is
                        // missing, nothing is imported.
                        EaImportTask task = viewModel.GetPage<EaImportGameSelectViewModel>()?.GetTask();

                        if (task == null)
                            return;

                        try
                        {
                            Run(task);
                        }
                        catch (Exception e)
                        {
                            // When Run throws, CompleteImport is not called, so no games are
                            // added. The UI is reset and the image queue is resumed.
                            Threading.Invoke(() => MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, e.Message)));
                            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                            App.MainViewModel.WorkingViewModel.Hide();
                            ImageDownloaderHelp.ProcessQueue();
                            return;
                        }

                        Thread.Sleep(100);

                        CompleteImport(task);

                        // After CompleteImport, a queue that still needs processing gets its own
                        // initializing status and is processed again.
                        if (BulkImageDownloader.RequiresProcessing)
                        {
                            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess, null);
                            ImageDownloaderHelp.ProcessQueue();
                        }
                    });
                }
            }, DispatcherPriority.Input);
        }
    }
}
