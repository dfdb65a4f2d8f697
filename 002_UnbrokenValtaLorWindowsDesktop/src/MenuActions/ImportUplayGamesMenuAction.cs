/*
 * Imports Uplay / Ubisoft Connect games into the library through a multi-page wizard. OnSelect
 * checks that no other working process is running, then ShowImportWizard shows the dialog and, on
 * success, queues a work item. That work item takes the UplayImportTask from the game-select page
 * and passes it first to RunImport and then to FinishImport. The task object is the state shared
 * across these steps: RunImport reads its Operations and options and fills Games, Errors,
 * Cancelled and AdditionalAppsCreated. FinishImport reads those results to decide whether anything
 * is kept and saved, and what summary to show.
 */
using Caliburn.Micro;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Plugins;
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
using Action = System.Action;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Menu entry that starts the Ubisoft import wizard; it holds no fields, so each run's state
    /// lives only in the task taken from the wizard.
    /// </summary>
    public class ImportUplayGamesMenuAction : WorkingMenuActionBase
    {
        public override void OnSelect()
        {
            // Blocks only when the working panel is busy with something other than the bulk image
            // queue; a running image queue is stopped later, once the wizard succeeds.
            if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
            {
                MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                return;
            }
            ShowImportWizard();
        }

        /// <summary>
        /// Static entry point for callers that have no menu action instance; it runs the same busy
        /// check as a menu selection.
        /// </summary>
        public static void Go()
        {
            new ImportUplayGamesMenuAction().OnSelect();
        }

        private void ShowImportWizard()
        {
            // The game-select page is the one later asked for the import task, so the pages before
            // it only gather the options that end up in that task.
            List<WizardPageViewModelBase> pages = new List<WizardPageViewModelBase>
            {
                new WizardTextPageViewModel(Strings.MessageWelcomeImportUplayUbisoftConnectGamesWizard, Strings.MessageWelcomeDescriptionImportUplayUbisoftConnectGamesWizard, false, true),
                new ImportWizardPlatformSelectViewModel("Windows"),
                new UbisoftImportMetadataOptionsViewModel(),
                new ImportWizardImageTypesViewModel(GetImageTypeDefaults()),
                new ImportWizardEmuMoviesViewModel(),
                new UbisoftImportCustomOptionsViewModel(),
                new UbisoftImportAccountParseViewModel(),
                new UbisoftImportGameSelectViewModel(),
                new UbisoftImportNoAccessViewModel(),
                new UbisoftImportNoGamesFoundViewModel()
            };
            var viewModel = new WizardViewModel(Strings.LabelImportUplayUbisoftConnectGamesWizard,
                new BitmapImage(new Uri(@"pack://application:,,,/WpfResources/UplayIcon.png")), ResizeMode.CanResizeWithGrip,
                pages);
            Threading.Invoke(delegate
            {
                bool? success = new WindowManager().ShowDialog(viewModel);
                // A null dialog result counts as failure through GetValueOrDefault, so closing the
                // window and cancelling both leave without importing.
                if (!success.GetValueOrDefault())
                {
                    return;
                }

                // Stops the image downloader so it does not compete with the import; queued images
                // are resumed by ProcessQueue after the import finishes or fails.
                if (BulkImageDownloader.ProcessingQueue)
                {
                    BulkImageDownloader.StopProcessingQueue();
                    App.MainViewModel.WorkingViewModel.Hide();
                }

                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
                Threading.Queue(delegate
                {
                    Thread.Sleep(100);
                    // The null-conditional yields null when the page is absent, and the import is
                    // then skipped; a task of another type would make the cast throw.
                    var task = (UplayImportTask)viewModel.GetPage<UbisoftImportGameSelectViewModel>()?.GetTask();
                    if (task != null)
                    {
                        try
                        {
                            RunImport(task);
                        }
                        catch (Exception e)
                        {
                            // On failure nothing is added to the library, but the sidebar is
                            // refreshed, the panel hidden and the stopped image queue restarted,
                            // since FinishImport is never reached.
                            Threading.Invoke(delegate
                            {
                                MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames,
                                    e.Message));
                            });

                            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                            App.MainViewModel.WorkingViewModel.Hide();
                            ImageDownloaderHelp.ProcessQueue();
                            return;
                        }

                        Thread.Sleep(100);
                        FinishImport(task);

                        // The downloader is restarted only when it reports pending work, for
                        // example media queued by RunImport.
                        if (BulkImageDownloader.RequiresProcessing)
                        {
                            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
                            ImageDownloaderHelp.ProcessQueue();
                        } 
                    }
                });
            });
        }

        /// <summary>
        /// Builds (image type name, preselected) pairs for the image-types page: standard types
        /// except integration ones, then the Uplay-specific entries. When a Uplay setting is
        /// missing, its entry defaults to selected; if "Uplay Background" has a setting with
        /// IsDefault false, it is unselected.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeDefaults()
        {
            List<KeyValuePair<string, bool>> list = new List<KeyValuePair<string, bool>>();
            foreach (string imageTypesAndCategory in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(imageTypesAndCategory))
                {
                    list.Add(new KeyValuePair<string, bool>(imageTypesAndCategory, Root.DataManager.ShouldSelectImageType(imageTypesAndCategory)));
                }
            }
            list.Add(new KeyValuePair<string, bool>(
                "Uplay Background",
                Root.DataManager.ImageTypeSettings.TryGetValue("Uplay Background", out ImageTypeSettings val) ? val.IsDefault : true));
            // Same rule as the entry above, written as a negation: no setting gives true,
            // otherwise IsDefault decides.
            list.Add(new KeyValuePair<string, bool>(
                "Uplay Thumbnail",
                !Root.DataManager.ImageTypeSettings.TryGetValue("Uplay Thumbnail", out val) || val.IsDefault));
            // The label is a localized string, but the preselection comes from the "Clear Logo"
            // setting.
            list.Add(new KeyValuePair<string, bool>(
                Strings.LabelUplayUbisoftConnectClearLogo,
                Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo", out val) ? val.IsDefault : true));
            list.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo,
                Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));
            return list.ToArray();
        }

        /// <summary>
        /// Runs the import in three phases: an optional Cinematix video lookup, an optional local
        /// metadata refresh, then one GetGame call per Uplay operation with progress reporting.
        /// Cancellation is checked between phases and items, and it sets value.Cancelled rather
        /// than throwing.
        /// </summary>
        private void RunImport(UplayImportTask value)
        {
            string errMsg = null;
            Dictionary<string, List<string>> bigboxCinmatixVideoIds = null;
            try
            {
                if (value.DownloadBigBoxCinematixGameThemeVideo)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos);
                    // The graphing id is passed only when the BigBox platform is enabled,
                    // otherwise null; errMsg is filled by reference and later handed to every
                    // GetGame call.
                    bigboxCinmatixVideoIds = LocalDb.GetGameThemeVideosList(BigBoxPlatformHelper.IsBigBoxPlatformEnabled ? Root.Graphing.Id.ToString() : null, ref errMsg);
                }
            }
            catch (Exception e)
            {
                // A failed lookup is recorded and the import continues with bigboxCinmatixVideoIds
                // still null.
                App.MainViewModel.WorkingViewModel.AddError(value.Errors,
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos, e.Message));
            }

            if (value.SearchLocalDb)
            {

                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
                if (LocalDbWindows.NeedsUpdate)
                {
                    try
                    {
                        // The progress callback maps download progress onto the working panel, and
                        // the second delegate lets the download poll the panel's Cancelled flag.
                        LocalDbWindows.DownloadUpdate(delegate (double progress)
                        {
                            // Above 0.98 the bar switches to indeterminate for the final stretch;
                            // at 0.5 it shows half of a 1.0 range.
                            if (progress > 0.98)
                            {
                                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
                            }
                            else
                            {
                                App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1.0, Strings.MessageRefreshingLocalMetadata);
                            }
                        }, () => App.MainViewModel.WorkingViewModel.Cancelled);
                    }
                    catch (Exception e)
                    {
                        // An update failure is recorded, and the existing local metadata is still
                        // loaded below unless the user cancelled.
                        App.MainViewModel.WorkingViewModel.AddError(value.Errors,
                            string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated,
                                e.Message));
                    }
                }

                // Cancelling during the update returns before ForcePopulate; FinishImport then
                // sees Cancelled with no games and only cleans up.
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    value.Cancelled = true;
                    return;
                }

                LocalDb.ForcePopulate();
            }

            if (!App.MainViewModel.WorkingViewModel.Cancelled)
            {
                int num = 0;
                // The total counts every operation under every key. With keys holding 3 and 2
                // operations it is 5, and num reaches 5 because non-Uplay items are counted too.
                int itemsToProcess = value.Operations.Sum((KeyValuePair<string, ConcurrentBag<ImportOperation>> o) => o.Value.Count);
                value.AdditionalAppsCreated = 0;
                foreach (string key in value.Operations.Keys)
                {
                    foreach (ImportOperation item in value.Operations[key])
                    {
                        num++;
                        // Operations of other types are counted but otherwise skipped.
                        if (item is UplayImportOperation uplayImportOperation)
                        {
                            // On cancellation, games already built stay in value.Games, and
                            // FinishImport asks whether to keep them.
                            if (App.MainViewModel.WorkingViewModel.Cancelled)
                            {
                                value.Cancelled = true;
                                return;
                            }

                            App.MainViewModel.WorkingViewModel.ReportProgress(num,
                                itemsToProcess, string.Format(CultureInfo.CurrentCulture, Strings.MessageImporting, uplayImportOperation.Name));
                            try
                            {
                                // An empty EmuMovies result list is passed, along with the
                                // operation's key and the shared video ids and errMsg.
                                Game game = GetGame(uplayImportOperation, value,
 new List<EmuMoviesSearchResult>(), key, bigboxCinmatixVideoIds,
                                    errMsg);
                                // A null game is dropped silently; otherwise the installed state
                                // of the operation is copied onto it.
                                if (game != null)
                                {
                                    game.Installed = uplayImportOperation.IsInstalled;
                                    value.Games.Add(game);
                                }
                            }
                            catch (Exception e)
                            {
                                // A failing item is recorded with its file name and message, and
                                // the loop goes on to the next operation.
                                App.MainViewModel.WorkingViewModel.AddError(value.Errors,
                                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotImportDosGame,
                                        Path.GetFileName(uplayImportOperation.FilePath), e.Message));
                            }
                        }
                    }
                }

                // Media is queued only when EmuMovies types were chosen, limited by
                // value.MediaLimit.
                if (value.EmuMoviesMediaTypes.Count > 0)
                {
                    BulkImageDownloader.Queue(value.MediaLimit, value.Games, value.EmuMoviesMediaTypes);
                }
            }
            else
            {
                value.Cancelled = true;
            }
        }

        /// <summary>
        /// Decides whether the results are committed. A cancel with games prompts to keep them,
        /// with Yes as the default, and only No discards them; a cancel with no games just cleans
        /// up. Any errors are shown in a keep-or-discard form.
        /// </summary>
        private static void FinishImport(object item)
        {
            UplayImportTask uplayImportTask = (UplayImportTask)item;
            if (uplayImportTask.Cancelled)
            {
                if (uplayImportTask.Games.Count != 0)
                {
                    MessageBoxResult result = MessageBoxResult.None;
                    // The answer is read only after this call, so it depends on Invoke running the
                    // delegate before returning; otherwise result stays None and the games are
                    // kept.
                    Threading.Invoke(delegate
                    {
                        result = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes);
                    });
                    if (result == MessageBoxResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
                else
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            if (uplayImportTask.Errors.Count > 0)
            {
                using ErrorsKeepForm errorsKeepForm = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred,
                    Strings.MessageLikeToKeepImportedGamesDespiteErrors,
                    uplayImportTask.Errors.ToArray());
                // Answering No discards every game from this run, including those imported without
                // errors.
                if (errorsKeepForm.ShowDialog() == DialogResult.No)
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            // Reloads first so the games are merged into current data; TryAdd leaves any existing
            // game with the same id in place.
            Root.DataManager.ReloadIfNeeded();
            foreach (Game game in uplayImportTask.Games)
            {
                if (game != null)
                {
                    Root.DataManager.Games.TryAdd(game.Id, game);
                }
            }

            // Cloud sync runs before the save, and the sidebar is repopulated only after both.
            Root.DataManager.SyncCloudData();
            Root.DataManager.Save();
            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            App.MainViewModel.WorkingViewModel.Hide();
            Threading.PriorityQueue(delegate
            {
                // The three-count message is used when extra apps or updated records exist;
                // otherwise the message reports only Games.Count, which also counts any game whose
                // id was already present.
                if (uplayImportTask.AdditionalAppsCreated > 0 || uplayImportTask.RecordsUpdated > 0)
                {
                    Threading.Invoke(delegate
                    {
                        MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture,
                            Strings.MessageGamesAppsUpdatesImportedSuccessfullyDownloadingMedia,
                            uplayImportTask.Games.Count, uplayImportTask.AdditionalAppsCreated,
                            uplayImportTask.RecordsUpdated));
                    });
                }
                else
                {
                    Threading.Invoke(delegate
                    {
                        MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture,
                            Strings.MessageGamesImportedSuccessfullyDownloadingMedia, uplayImportTask.Games.Count));
                    });
                }
            });
        }
    }
}
