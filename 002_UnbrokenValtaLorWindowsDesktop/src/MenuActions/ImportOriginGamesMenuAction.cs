/*
 * Runs the Origin game import from a menu choice. OnSelect refuses to start while a working
 * process is visible, unless that process is only the bulk image downloader. ShowWizard then
 * builds the wizard pages and shows the dialog through Threading.Invoke. If the wizard is
 * accepted, a queued step takes the OriginImportTask from the game-select page and passes it to
 * Run, which builds Game objects per platform. It then passes the task to CompleteImport, which
 * asks whether to keep games after a cancel or errors before adding them to Root.DataManager and
 * saving. Progress, cancellation and errors all pass through App.MainViewModel.WorkingViewModel,
 * which Run polls between operations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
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
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImportOriginGamesMenuAction : WorkingMenuActionBase
    {
        /// <summary>
        /// The wait cursor is scoped to the busy check and the call to ShowWizard.
        /// </summary>
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A running bulk image download does not block the import, because it is stopped
                // once the wizard is accepted; any other visible working process does.
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                ShowWizard();
            }
        }

        private void ShowWizard()
        {
            // The pages are passed to the wizard in this order. The game-select page must stay in
            // the list, because the import task is read from it after the dialog closes.
            List<WizardPageViewModelBase> pages = new List<WizardPageViewModelBase>
            {
                new WizardTextPageViewModel(Strings.MessageWelcomeImportOriginGamesWizard,
                    Strings.MessageWelcomeDescriptionImportOriginWizard, false, true),
                new ImportWizardPlatformSelectViewModel("Windows"),
                new OriginImportMetadataOptionsViewModel(),
                new ImportWizardImageTypesViewModel(GetImageTypeDefaults()),
                new ImportWizardEmuMoviesViewModel(),
                new OriginImportCustomOptionsViewModel(),
                new OriginImportAccountParseViewModel(),
                new OriginImportGameSelectViewModel(),
                new OriginImportNoAccessViewModel(),
                new OriginImportNoGamesFoundViewModel()
            };

            var wizard = new WizardViewModel(Strings.LabelImportOriginGamesWizard, new BitmapImage(new Uri("pack://application:,,,/WpfResources/Origin.png")), ResizeMode.CanResizeWithGrip, pages);
            Threading.Invoke(() =>
            {
                bool? result = new WindowManager().ShowDialog(wizard);
                // The result is a nullable bool, so only an explicit true starts the import;
                // closing or cancelling the wizard does nothing further.
                if (result == true)
                {
                    // An image download in progress is stopped and its panel hidden, so the
                    // working panel can show import progress instead.
                    if (BulkImageDownloader.ProcessingQueue)
                    {
                        BulkImageDownloader.StopProcessingQueue();
                        App.MainViewModel.WorkingViewModel.Hide();
                    }
                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
                    Threading.Queue(() =>
                    {
                        System.Threading.Thread.Sleep(100);
                        // Because of the null-conditional call, a missing page and a null task are
                        // treated the same way: the whole import block is skipped.
                        var task = wizard.GetPage<OriginImportGameSelectViewModel>()?.GetTask();
                        if (task != null)
                        {
                            try
                            {
                                // Run records per-game and metadata failures itself. An exception
                                // that reaches here ends the import without calling
                                // CompleteImport, so none of this run's games are added to the
                                // data manager.
                                Run(task);
                            }
                            catch (Exception exception)
                            {
                                // Only the error box goes through Threading.Invoke; the sidebar
                                // repopulate, panel hide and queue processing after it run on the
                                // queued thread.
                                Threading.Invoke(() =>
                                {
                                    MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, exception.Message));   
                                });
                                App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                                App.MainViewModel.WorkingViewModel.Hide();
                                ImageDownloaderHelp.ProcessQueue();
                                return;
                            }

                            System.Threading.Thread.Sleep(100);
                            CompleteImport(task);
                            // The downloader is only started again when it reports pending work,
                            // for example EmuMovies media queued by Run.
                            if (BulkImageDownloader.RequiresProcessing)
                            {
                                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
                                ImageDownloaderHelp.ProcessQueue();
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Builds the (image type, checked) pairs for the image-types page. The list holds every
        /// general image type except the integration ones, then the Origin types, a clear logo
        /// entry and the theme-video option. A type with saved ImageTypeSettings uses its
        /// IsDefault, and a type with no saved settings starts checked.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeDefaults()
        {
            List<KeyValuePair<string, bool>> source = new List<KeyValuePair<string, bool>>();
            // The manual enumerator with try/finally behaves like a foreach: it is disposed even
            // if a settings lookup throws.
            IEnumerator<string> enumerator = ((IEnumerable<string>)ImageTypes.GetList()).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    bool isDefault;
                    ImageTypeSettings settings;
                    // Types listed by IntegrationImageTypes are left out here; the Origin entries
                    // after the loop are appended without this filter.
                    if (!ImageTypes.IntegrationImageTypes().Contains(current))
                    {
                        if (Root.DataManager.ImageTypeSettings.TryGetValue(current, out settings))
                        {
                            isDefault = settings.IsDefault;
                        }
                        else
                        {
                            isDefault = true;
                        }
                        source.Add(new KeyValuePair<string, bool>(current, isDefault));
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            ImageTypeSettings screenshotSettings, posterSettings, clearLogoSettings, backgroundSettings;
            // Same rule as in the loop. For example, with no saved "Origin Background" entry, that
            // checkbox starts ticked.
            source.Add(new KeyValuePair<string, bool>("Origin Background", (!Root.DataManager.ImageTypeSettings.TryGetValue("Origin Background", out backgroundSettings)) ? true : backgroundSettings.IsDefault));
            source.Add(new KeyValuePair<string, bool>("Origin Screenshot", (((!Root.DataManager.ImageTypeSettings.TryGetValue("Origin Screenshot", out screenshotSettings)) ? true : screenshotSettings.IsDefault))));
            source.Add(new KeyValuePair<string, bool>("Origin Poster", !Root.DataManager.ImageTypeSettings.TryGetValue("Origin Poster", out posterSettings) ? true : posterSettings.IsDefault));
            // This entry uses Strings.LabelOriginClearLogo as its key but reads its default from
            // the settings stored under "Clear Logo".
            source.Add(new KeyValuePair<string, bool>(Strings.LabelOriginClearLogo, (((!Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo", out clearLogoSettings)) ? true : clearLogoSettings.IsDefault))));
            // Unlike the image entries, the theme-video checkbox takes its default from
            // Settings.ImportDefaultCinematicThemeVideo.
            source.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, (Root.DataManager.Settings.ImportDefaultCinematicThemeVideo)));
            return source.ToArray();
        }

        /// <summary>
        /// Does the import work on whichever thread calls it, in stages: an optional theme-video
        /// lookup, an optional local metadata refresh, one GetGame call per Origin operation, then
        /// queuing of EmuMovies media. Failures in the lookup, the refresh or a single game are
        /// added to task.Errors instead of being thrown. task.Cancelled is set whenever
        /// cancellation is seen, and CompleteImport reads it afterwards.
        /// </summary>
        public void Run(OriginImportTask task)
        {
            // The theme-video lookup may set this by reference, and it is then passed to every
            // GetGame call; it stays null when no lookup runs.
            string error = null;
            // This stays null when theme videos are not requested or the lookup throws.
            Dictionary<string, List<string>> gameThemeVideos = null;
            try
            {
                if (task.DownloadBigBoxCinematixGameThemeVideo)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos, string.Empty);
                    gameThemeVideos = LocalDb.GetGameThemeVideosList(!Unbroken.Items.IteratorInfo.CreateInvalidInfo() ? null : Root.Graphing.Id.ToString(), ref error);
                }
            }
            catch (Exception exception)
            {
                App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos, exception.Message));
            }
            if (task.SearchLocalDb)
            {
                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);
                if (LocalDbWindows.NeedsUpdate)
                {
                    try
                    {
                        // Progress above 0.98 switches the panel back to an indeterminate display:
                        // 0.5 shows a half-filled bar, but 0.99 shows only the message. The second
                        // delegate lets the download poll for cancellation.
                        LocalDbWindows.DownloadUpdate(delegate (double progress)
                        {
                            if (progress > 0.98)
                            {
                                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);
                            }
                            else
                            {
                                App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1.0, Strings.MessageRefreshingLocalMetadata, string.Empty);
                            }
                        }, () => App.MainViewModel.WorkingViewModel.Cancelled, true);
                    }
                    catch (Exception exception2)
                    {
                        // An update failure is only recorded; the import goes on to ForcePopulate
                        // and the games.
                        App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated, exception2.Message));
                    }
                }
                // A cancel during the download returns before populating, and CompleteImport then
                // treats the task as cancelled.
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    task.Cancelled = true;
                    return;
                }
                LocalDb.ForcePopulate();
            }
            if (!App.MainViewModel.WorkingViewModel.Cancelled)
            {
                int count = 0;
                // The total counts every operation on every platform, and count advances for
                // non-Origin operations as well. Those are skipped without a report, but the next
                // report still lines up with the total.
                int total = task.Operations.Sum(o => o.Value.Count);
                // This is reset before the loop because CompleteImport uses it to choose which
                // success message to show.
                task.AdditionalAppsCreated = 0;
                foreach (string platform in task.Operations.Keys)
                {
                    using (IEnumerator<ImportOperation> enumerator = task.Operations[platform].GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            ImportOperation operation = enumerator.Current;
                            count++;
                            if (operation is OriginImportOperation originOperation)
                            {
                                // Cancellation is checked before each Origin game. Returning here
                                // skips media queuing, but games already in task.Games stay for
                                // CompleteImport's keep-or-discard prompt.
                                if (App.MainViewModel.WorkingViewModel.Cancelled)
                                {
                                    task.Cancelled = true;
                                    return;
                                }
                                App.MainViewModel.WorkingViewModel.ReportProgress(count, total, string.Format(CultureInfo.CurrentCulture, Strings.MessageImporting, originOperation.Name), "");
                                try
                                {
                                    // Each game gets a new, empty EmuMovies result list, and a
                                    // null result is not added to the task.
                                    Game game = GetGame(originOperation, task, new List<EmuMoviesSearchResult>(), platform, gameThemeVideos, error);
                                    if (game != null)
                                    {
                                        task.Games.Add(game);
                                    }
                                }
                                catch (Exception exception3)
                                {
                                    // A failing game is reported by the file name of its FilePath,
                                    // and the loop goes on with the next operation.
                                    App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotImportDosGame, Path.GetFileName(originOperation.FilePath), exception3.Message));
                                }
                            }
                        }
                    }
                }
                // Media is queued only when EmuMovies media types were chosen, and it covers every
                // game collected so far.
                if (task.EmuMoviesMediaTypes.Count > 0)
                {
                    BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
                }
            }
            else
            {
                // A cancel seen before the loop marks the task cancelled with no games processed.
                task.Cancelled = true;
            }
        }

        /// <summary>
        /// Decides whether the imported games are kept, then commits them. After a cancel with no
        /// games it only cleans up; with some games it asks the user on the UI thread, defaulting
        /// to Yes. Next, any errors are shown in a form that can also reject the games. Only after
        /// both checks are the games added to Root.DataManager.Games and saved. Every exit path
        /// repopulates the sidebar and hides the working panel.
        /// </summary>
        private static void CompleteImport(OriginImportTask task)
        {
            if (task.Cancelled)
            {
                if (task.Games.Count != 0)
                {
                    // Any answer other than No keeps the games, including None if the prompt never
                    // sets a result.
                    MessageBoxResult promptResult = MessageBoxResult.None;
                    Threading.Invoke(() =>
                    {
                        promptResult = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes);
                    });
                    if (promptResult == MessageBoxResult.No)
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
            if (task.Errors.Count > 0)
            {
                // If the user answers No in the errors form, every game from this run is
                // discarded, not only the games that failed.
                using (ErrorsKeepForm form = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred, Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray()))
                {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
            }
            // The data is reloaded if needed before the games are added, so they are merged into
            // the current collection and saved together.
            Root.DataManager.ReloadIfNeeded();
            foreach (Game game in task.Games)
            {
                if (game != null)
                {
                    // TryAdd is keyed by Id, so a game whose Id already exists is not replaced;
                    // null entries are skipped.
                    Root.DataManager.Games.TryAdd(game.Id, game);
                }
            }
            Root.DataManager.Save(true);

            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            App.MainViewModel.WorkingViewModel.Hide();
            // When downloads are pending, the success message is queued and the download queue
            // processed; otherwise the message is shown directly. The longer message with app and
            // update counts is used when either count is above zero: 5 games, 0 apps and 2 updates
            // selects it.
            if (BulkImageDownloader.RequiresProcessing)
            {
                Threading.PriorityQueue(() =>
                {
                    if (task.AdditionalAppsCreated > 0 || task.RecordsUpdated > 0)
                    {
                        Threading.Invoke(() =>
                        {
                            MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesAppsUpdatesImportedSuccessfullyDownloadingMedia, task.Games.Count, task.AdditionalAppsCreated, task.RecordsUpdated));
                        }, DispatcherPriority.Input);
                    }
                    else
                    {
                        Threading.Invoke(() =>
                        {
                            MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia, task.Games.Count));
                        }, DispatcherPriority.Input);
                    }
                });
                ImageDownloaderHelp.ProcessQueue();
            }
            else if (task.AdditionalAppsCreated > 0 || task.RecordsUpdated > 0)
            {
                Threading.Invoke(() =>
                {
                    MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesAppsUpdatesImportedSuccessfully, task.Games.Count, task.AdditionalAppsCreated, task.RecordsUpdated));
                }, DispatcherPriority.Input);
            }
            else
            {
                Threading.Invoke(() =>
                {
                    MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfully, task.Games.Count));
                }, DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Runs the action from code, with the same busy check as the menu item.
        /// </summary>
        public static void Go()
        {
            new ImportOriginGamesMenuAction().OnSelect();
        }
    }
}
