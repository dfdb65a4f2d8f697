/*
 * Runs a wizard for importing Windows games, carries out the chosen import as queued work, and
 * then commits the result. OnSelect blocks the wizard while other work holds the working panel,
 * unless that work is only the bulk image downloader. After the dialog is accepted,
 * ShowImportWizard stops that downloader and takes the ImportTask from the game list page.
 * RunImport fills the task's Games, Errors and Cancelled state, and FinishImport reads them to
 * decide what to keep and save. Media downloads queued during the import are started at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;
using Thread = System.Threading.Thread;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImportWindowsGamesMenuAction : WorkingMenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A visible working panel blocks the import only when the bulk image downloader is
                // not the one using it. A running download queue is allowed because it is stopped
                // once the wizard is accepted.
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                ShowImportWizard();
            }
        }

        /// <summary>
        /// Runs the same checks and wizard as choosing the menu entry.
        /// </summary>
        public static void Go()
        {
            var selectAction = new ImportWindowsGamesMenuAction();
            selectAction.OnSelect();
        }


        private void ShowImportWizard()
        {
            var previous = new List<WizardPageViewModelBase>
            {
                new WizardTextPageViewModel(Strings.MessageWelcomeImportWindowsGamesWizard, Strings.MessageWelcomeDescriptionImportWindowsGamesWizardNew, false, true),
                new WindowsImportMetadataOptionsViewModel(),
                new ImportWizardImageTypesViewModel(GetImageTypeSelections()),
                new ImportWizardEmuMoviesViewModel(),
                new WindowsImportCustomOptionsViewModel(),
                new WindowsImportGameListViewModel(),
                new WindowsImportNoGamesFoundViewModel(),
            };
            // The list order above is the page sequence handed to the wizard.
            var target = new WizardViewModel(Strings.LabelImportWindowsGamesWizard, new BitmapImage(new Uri("pack://application:,,,/WpfResources/Windows.png")), ResizeMode.CanResizeWithGrip, previous);

            Threading.Invoke(() =>
            {
                // ShowDialog returns a nullable bool, so only an explicit true starts the import.
                // False or null leaves everything unchanged.
                if (new WindowManager().ShowDialog(target) == true)
                {
                    // The import and the downloader share the working panel, so the downloader is
                    // stopped and its panel hidden first. Its queue is processed again after the
                    // import ends, either way.
                    if (BulkImageDownloader.ProcessingQueue)
                    {
                        BulkImageDownloader.StopProcessingQueue();
                        App.MainViewModel.WorkingViewModel.Hide();
                    }

                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
                    Threading.Queue(() =>
                    {
                        Thread.Sleep(100);
                        // The page may be missing or may return no task. In both cases the panel
                        // is hidden and nothing is imported.
                        var task = target.GetPage<WindowsImportGameListViewModel>()?.GetTask();

                        if (task == null)
                        {
                            App.MainViewModel.WorkingViewModel.Hide();
                            return;
                        }

                        // Per-game failures are caught inside RunImport. Only failures outside its
                        // game loop land here, and then no games from the task are added. The
                        // sidebar is refreshed and the paused download queue is resumed.
                        try
                        {
                            RunImport(task);
                        }
                        catch (Exception status)
                        {
                            Threading.Invoke(() =>
                            {
                                MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, status.Message));
                            }, DispatcherPriority.Input);
                            App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
                            App.MainViewModel.WorkingViewModel.Hide();
                            ImageDownloaderHelp.ProcessQueue();
                            return;
                        }
                        Thread.Sleep(100);

                        FinishImport(task);

                        // This restarts downloads when the downloader reports pending work, such
                        // as media queued by RunImport.
                        if (BulkImageDownloader.RequiresProcessing)
                        {
                            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
                            ImageDownloaderHelp.ProcessQueue();
                        }
                    });
                }
            }, DispatcherPriority.Input);
        }
        /// <summary>
        /// Builds the initial checkbox state for the image types page. There is one entry per image
        /// type outside the integration set, preselected by DataManager, followed by a last entry
        /// for the theme video taken from the stored default.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeSelections()
        {
            var entries = new List<KeyValuePair<string, bool>>();

            foreach (var imageType in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(imageType))
                {
                    entries.Add(new KeyValuePair<string, bool>(imageType, Root.DataManager.ShouldSelectImageType(imageType)));
                }
            }

            entries.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));

            return entries.ToArray();
        }

        private static void FinishImport(object state)
        {
            // The state must be an ImportTask, or the cast throws.
            var task = (ImportTask)state;

            // A cancelled import with no games is discarded without asking. With games, the user
            // is prompted with Yes as the default. Only an answer of No discards them, and any
            // other value of r, including its initial None, keeps them.
            if (task.Cancelled)
            {
                if (task.Games.Count != 0)
                {
                    var r = MessageBoxResult.None;
                    Threading.Invoke(() =>
                    {
                        r = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes);
                    }, DispatcherPriority.Input);

                    if (r == MessageBoxResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
                else
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            // Errors are shown after the cancellation question, so a cancelled import with errors
            // can be asked about twice. Choosing No in this form discards every game.
            if (task.Errors.Count > 0)
            {
                using (var form = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred,
                    Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray()))
                {
                    var result = form.ShowDialog();
                    if (result == DialogResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
            }

            // The data is reloaded before adding so the new games join the current set. TryAdd
            // leaves any existing entry with the same Id untouched.
            Root.DataManager.ReloadIfNeeded();

            foreach (var game in task.Games)
            {
                Root.DataManager.Games.TryAdd(game.Id, game);
            }

            // The sidebar is repopulated only after syncing and saving, so it shows the stored
            // state.
            Root.DataManager.SyncCloudData(true, true);
            Root.DataManager.Save(true);

            App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
            App.MainViewModel.WorkingViewModel.Hide();

            // The message reports the count of games in the task.
            Threading.PriorityQueue(() =>
            {
                Threading.Invoke(() =>
                {
                    MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia, task.Games.Count.ToString(CultureInfo.CurrentCulture)));
                }, DispatcherPriority.Input);
            });
        }

        /// <summary>
        /// Runs three stages in order: an optional theme-video lookup, an optional local metadata
        /// refresh, then one GetGame call per queued operation. It reports progress on the working
        /// panel and writes results and cancellation into the task.
        /// </summary>
        private void RunImport(ImportTask task)
        {
            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);

            string gameThemeKey = null;
            Dictionary<string, List<string>> mediaHelper = null;

            // If this lookup fails, the error is recorded and mediaHelper and gameThemeKey stay
            // null. Both are still passed to every GetGame call.
            if (task.DownloadBigBoxCinematixGameThemeVideo)
            {
                try
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos);
                    // userId is null unless the check returns true.
                    var userId = !global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy() ? null : Root.Graphing.Id.ToString();
                    mediaHelper = Unbroken.ValtaLor.Search.LocalDb.GetGameThemeVideosList(userId, ref gameThemeKey);
                }
                catch (Exception e)
                {
                    App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos, e.Message));
                }
            }

            if (task.SearchLocalDb)
            {
                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);

                if (LocalDbWindows.NeedsUpdate)
                {
                    try
                    {
                        LocalDbWindows.DownloadUpdate(p =>
                        {
                            // Progress is reported as a fraction of 1. For example, p = 0.5 shows
                            // half-done, while p = 0.99 switches the panel to indeterminate.
                            if (p > 0.98)
                            {
                                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
                            }
                            else
                            {
                                App.MainViewModel.WorkingViewModel.ReportProgress(p, 1, Strings.MessageRefreshingLocalMetadata);
                            }
                        }, () => App.MainViewModel.WorkingViewModel.Cancelled, true);
                    }
                    catch (Exception e)
                    {
                        App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated, e.Message));
                    }
                }

                // Checking for cancellation after the update stops a cancelled refresh before
                // ForcePopulate runs.
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    task.Cancelled = true;
                    return;
                }

                Unbroken.ValtaLor.Search.LocalDb.ForcePopulate();
            }

            if (!App.MainViewModel.WorkingViewModel.Cancelled)
            {
                // c counts operations across all computers, and all is their total. For example,
                // two computer ids with 3 and 2 operations give all = 5 and progress from 1/5 to
                // 5/5.
                var c = 0;
                var all = task.Operations.Sum(o => o.Value.Count);

                foreach (var computerId in task.Operations.Keys)
                {
                    foreach (var operation in task.Operations[computerId])
                    {
                        c++;

                        // Cancellation is checked before each game. Games already added stay in
                        // task.Games, which FinishImport offers to keep.
                        if (App.MainViewModel.WorkingViewModel.Cancelled)
                        {
                            task.Cancelled = true;
                            return;
                        }

                        App.MainViewModel.WorkingViewModel.ReportProgress(c, all, string.Format(CultureInfo.CurrentCulture, Strings.MessageImporting, operation.Name));

                        try
                        {
                            // Each call gets a fresh empty EmuMovies result list. A null match is
                            // skipped silently. An exception is recorded with the file name, and
                            // the loop moves on to the next game.
                            var match = GetGame(operation, task, new List<EmuMoviesSearchResult>(), computerId, mediaHelper, gameThemeKey);

                            // The object cast compares the reference directly, bypassing any
                            // overloaded == on the game type.
                            if ((object)match != null)
                            {
                                task.Games.Add(match);
                            }
                        }
                        catch (Exception ex)
                        {
                            App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotImportGame, Path.GetFileName(operation.FilePath), ex.Message));
                        }
                    }
                }

                // Media is queued only when at least one EmuMovies type was chosen. It covers
                // every game imported, capped by MediaLimit.
                if (task.EmuMoviesMediaTypes.Count > 0)
                {
                    BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
                }

                return;
            }

            // This is reached when the panel was already cancelled before the game loop, for
            // example when the local metadata step was skipped.
            task.Cancelled = true;
            return;
        }
    }
}
