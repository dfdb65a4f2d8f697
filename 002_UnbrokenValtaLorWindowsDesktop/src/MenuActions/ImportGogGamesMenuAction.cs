/*
 * Runs the GOG games import. A menu selection first shows a ten-page wizard, and on acceptance it
 * pauses any running image-download queue processing. It then queues background work that takes
 * the task from the game-select page and passes it to Run and then to Finish. Run fills the task
 * with built games, errors and counters, and queues EmuMovies media. Finish reads those results,
 * asks whether to keep them after a cancel or after errors, adds the games to the data manager,
 * saves, and reports the counts. Run must finish before Finish, because Finish only reads what Run
 * wrote into the shared task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Desktop.Views;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImportGogGamesMenuAction : WorkingMenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // Starting is refused only when the working panel is visible for something other
                // than the bulk image downloader; a busy downloader queue is allowed because it is
                // stopped once the wizard is accepted.
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                ShowImportWizard();
            }
        }

        private void ShowImportWizard()
        {
            // The list order is the wizard's step order, and the game-select page is later looked
            // up by type to get the import task.
            var wizardPages = new List<WizardPageViewModelBase>
            {
                // Welcome
                new WizardTextPageViewModel(Strings.MessageWelcomeImportGogGamesWizard, Strings.MessageWelcomeDescriptionImportGogGamesWizardNew),

                // Profile name
                new GogImportProfileNameViewModel(),

                // Metadata source
                new GogImportMetadataOptionsViewModel(),

                // Image types
                new ImportWizardImageTypesViewModel(GetImageTypeDefaults()),

                // EmuMovies media types
                new ImportWizardEmuMoviesViewModel(),

                // GOG options
                new GogImportCustomOptionsViewModel(),

                // Account parse
                new GogImportAccountParseViewModel(),

                // Select games
                new GogImportGameSelectViewModel(),

                // No access
                new GogImportNoAccessViewModel(),

                // No games found
                new GogImportNoGamesFoundViewModel()
            };
            var wizard = new WizardViewModel(Strings.LabelImportGogGamesWizardNew, new BitmapImage(new Uri("pack://application:,,,/WpfResources/Gog.png")), System.Windows.ResizeMode.CanResizeWithGrip, wizardPages);
            Threading.Invoke(() =>
            {
                var dlg = new WindowManager().ShowDialog(wizard);
                // A null dialog result, as when the window is closed, is treated the same as
                // Cancel.
                if (!(dlg ?? false)) return;

                if (BulkImageDownloader.ProcessingQueue) // stop queue processing while the import runs
                {
                    BulkImageDownloader.StopProcessingQueue();
                    // Hiding the panel here lets the indeterminate import message below replace
                    // the downloader's progress.
                    App.MainViewModel.WorkingViewModel.Hide();
                }

                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
                Threading.Queue(() =>
                {
                    // wait a bit so we can get a better UI update on reports below if things go quick
                    System.Threading.Thread.Sleep(100);
                    // If the page or its task is missing, none of Run, Finish or the queue restart
                    // take place.
                    var page = wizard.GetPage<GogImportGameSelectViewModel>();
                    if (page != null)
                    {
                        var task = page.GetTask();
                        if (task != null)
                        {
                            try
                            {
                                // Cancellation inside Run sets task.Cancelled instead of throwing,
                                // so this catch sees only unexpected failures. It skips Finish, so
                                // no games from the failed run are added or saved, and it restarts
                                // the paused download queue.
                                Run(task);
                            }
                            catch (Exception e)
                            {
                                Threading.Invoke(delegate
                                {
                                    MessageBoxManager.ShowError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, e.Message));
                                });
                                App.MainViewModel.SideBarViewModel.Repopulate(true);
                                App.MainViewModel.WorkingViewModel.Hide();
                                ImageDownloaderHelp.ProcessQueue();
                                return;
                            }

                            // wait a bit so we can get a better UI update on reports below if things go quick
                            System.Threading.Thread.Sleep(100);
                            Finish(task);
                            // Checked even when Finish discarded the games, so any media Run
                            // already queued is still processed.
                            if (BulkImageDownloader.RequiresProcessing)
                            {
                                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
                                ImageDownloaderHelp.ProcessQueue();
                            }
                        }
                    }
                });
            }, System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Builds the checkbox defaults for the image-type page. Each standard type except the
        /// integration types is pre-checked as the data manager decides, and then two GOG types and
        /// the theme-video option are appended.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeDefaults()
        {
            var results = new List<KeyValuePair<string, bool>>();
            foreach (var kvp in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(kvp)) results.Add(new KeyValuePair<string, bool>(kvp, Root.DataManager.ShouldSelectImageType(kvp)));
            }

            // A GOG type with no stored setting defaults to checked, while one with a stored
            // setting is checked only when its IsDefault is true.
            results.Add(new KeyValuePair<string, bool>("GOG Poster", !Root.DataManager.ImageTypeSettings.TryGetValue("GOG Poster", out var setting) || setting.IsDefault));
            results.Add(new KeyValuePair<string, bool>("GOG Screenshot", !Root.DataManager.ImageTypeSettings.TryGetValue("GOG Screenshot", out setting) || setting.IsDefault));

            // The theme-video entry shares this list, but its default comes from the application
            // settings rather than from the image-type settings.
            results.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));
            return results.ToArray();
        }

        public static void Go()
        {
            new ImportGogGamesMenuAction().OnSelect();
        }

        /// <summary>
        /// Commits or discards the results of Run. A cancelled task with no games only cleans up. A
        /// cancelled task that has games asks the user, and the answer defaults to Yes. Any errors
        /// bring up a keep-anyway form. Discarding means the games are never added to
        /// DataManager.Games, and every exit path repopulates the sidebar and hides the working
        /// panel.
        /// </summary>
        public static void Finish(GogImportTask task)
        {
            if (task.Cancelled)
            {
                if (task.Games.Count == 0)
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }

                var result = MessageBoxResult.None;
                // The answer is captured into result; only an explicit No discards, so if result
                // stays None the games are kept.
                Threading.Invoke(delegate
                {
                    result = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes);
                });
                if (result == MessageBoxResult.No)
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            if (task.Errors.Count > 0)
            {
                using (var errorsForm = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred, Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray()))
                {
                    // Only DialogResult.No discards; any other result of the errors form keeps the
                    // games.
                    if (errorsForm.ShowDialog() == System.Windows.Forms.DialogResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
            }

            // The reload comes before the insert, so the added games and the save that follows act
            // on the reloaded collection.
            Root.DataManager.ReloadIfNeeded();

            foreach (var game in task.Games)
            {
                if (game != null)
                {
                    // TryAdd is keyed by Id, so a game whose Id is already present is skipped
                    // rather than replaced.
                    Root.DataManager.Games.TryAdd(game.Id, game);
                }
            }

            Root.DataManager.SyncCloudData();
            Root.DataManager.Save();

            App.MainViewModel.SideBarViewModel.Repopulate(true);
            App.MainViewModel.WorkingViewModel.Hide();

            Threading.PriorityQueue(delegate
            {
                // This chooses the wording of the message. For example, 5 games with 2 apps and 0
                // updates gets the three-count message, while 5 games with 0 and 0 gets the
                // shorter message.
                if (task.AdditionalAppsCreated > 0 || task.RecordsUpdated > 0)
                {
                    Threading.Invoke(() => MessageBoxManager.ShowInfo(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageGamesAppsUpdatesImportedSuccessfullyDownloadingMedia, task.Games.Count, task.AdditionalAppsCreated, task.RecordsUpdated)));
                }
                else
                {
                    Threading.Invoke(() => MessageBoxManager.ShowInfo(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia, task.Games.Count)));
                }
            });
        }

        /// <summary>
        /// Fills task.Games, task.Errors and AdditionalAppsCreated. Cancellation is checked before
        /// local metadata is populated, before the import loop and before each operation, and it
        /// sets task.Cancelled and returns, which also skips media queueing. skipDbUpdate skips
        /// only the metadata download, not ForcePopulate.
        /// </summary>
        public void Run(GogImportTask task, bool skipDbUpdate = false)
        {
            string accessTokenJson = null;
            Dictionary<string, List<string>> bigBoxCinematixGameThemesDictionary = null;

            try
            {
                if (task.DownloadBigBoxCinematixGameThemeVideo)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Unbroken.ValtaLor.Properties.Strings.MessageSearchingForBigBoxCinematixVideos, string.Empty);
                    // accessTokenJson is passed by ref, so whatever this call sets is handed to
                    // every GetGame call below. If this step fails, the error is recorded and the
                    // import goes on with a null theme dictionary.
                    bigBoxCinematixGameThemesDictionary = Unbroken.ValtaLor.Search.LocalDb.GetGameThemeVideosList(BigBoxCinematixIntegration.ShouldVerify ? Root.DataManager.Settings.Id.ToString() : null, ref accessTokenJson);
                }
            }
            catch (Exception e)
            {
                App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(System.Globalization.CultureInfo.CurrentCulture, Unbroken.ValtaLor.Properties.Strings.ErrorSearchingForBigBoxCinematixVideos, e.Message));
            }

            if (task.SearchLocalDb)
            {
                if (LocalDbWindows.NeedsUpdate && !skipDbUpdate)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Unbroken.ValtaLor.Properties.Strings.MessageRefreshingLocalMetadata, string.Empty);
                    try
                    {
                        // The second delegate lets the download poll the working panel's cancel
                        // flag.
                        LocalDbWindows.DownloadUpdate(progress =>
                        {
                            // Above 98% the bar switches to indeterminate, so a value of 0.99
                            // shows the spinner instead of an almost-full bar.
                            if (progress > .98)
                            {
                                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Unbroken.ValtaLor.Properties.Strings.MessageRefreshingLocalMetadata, string.Empty);

                            }
                            else
                            {
                                App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1, Unbroken.ValtaLor.Properties.Strings.MessageRefreshingLocalMetadata, string.Empty);
                            }
                        }, () => App.MainViewModel.WorkingViewModel.Cancelled);
                    }
                    catch (Exception e)
                    {
                        // A failed download is recorded as an error and the import continues with
                        // the metadata already on disk.
                        App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(System.Globalization.CultureInfo.CurrentCulture, Unbroken.ValtaLor.Properties.Strings.ErrorMetadataOutdated, e.Message));
                    }
                }

                if (!(App.MainViewModel?.WorkingViewModel?.Cancelled ?? false))
                {
                    LocalDb.ForcePopulate();
                }
                else
                {
                    task.Cancelled = true;
                    return;
                }
            }

            // Covers the path where SearchLocalDb is false, and a cancel that arrives after
            // population.
            if (App.MainViewModel?.WorkingViewModel?.Cancelled ?? false)
            {
                task.Cancelled = true;
                return;
            }

            var completed = 0;
            // The total counts every operation on every platform, including non-GOG ones that are
            // skipped; platforms with 2, 0 and 4 operations give 6.
            var total = task.Operations.Sum(o => o.Value.Count);
            // Starts from zero for this run, and Finish compares it with zero to choose its
            // message.
            task.AdditionalAppsCreated = 0;

            foreach (var platform in task.Operations.Keys)
            {
                foreach (var operation in task.Operations[platform])
                {
                    // The count rises before the cancel check, so progress is 1-based: the first
                    // of 6 operations reports 1/6.
                    completed++;
                    if (App.MainViewModel?.WorkingViewModel?.Cancelled ?? false)
                    {
                        task.Cancelled = true;
                        return;
                    }
                    // Only GogImportOperation entries produce games; any others are counted toward
                    // progress but do nothing.
                    if (operation is GogImportOperation gogOperation)
                    {
                        App.MainViewModel?.WorkingViewModel?.ReportProgress(completed, total, String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageImporting, gogOperation.Name), "");
                        try
                        {
                            var game = GetGame(gogOperation, task, new List<Unbroken.ValtaLor.Search.EmuMovies.EmuMoviesSearchResult>(), platform, bigBoxCinematixGameThemesDictionary, accessTokenJson);
                            if (game != null)
                            {
                                game.GogAppId = gogOperation.GogAppID;
                                // A game is marked installed when its operation has a non-blank
                                // folder path.
                                game.Installed = !string.IsNullOrWhiteSpace(gogOperation.FolderPath);
                                task.Games.Add(game);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failing game is recorded by its file name and the loop moves on to
                            // the next operation.
                            App.MainViewModel?.WorkingViewModel?.AddError(task.Errors, string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorCouldNotImportDosGame, System.IO.Path.GetFileName(operation.FilePath), e.Message));
                        }
                    }
                }
            }

            // Media is queued only when EmuMovies types were chosen, and only when the run was not
            // cancelled.
            if (task.EmuMoviesMediaTypes.Count > 0)
            {
                BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
            }
        }
    }
}
