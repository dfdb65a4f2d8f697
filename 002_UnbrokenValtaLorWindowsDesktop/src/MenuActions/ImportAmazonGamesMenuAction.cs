/*
 * Runs a wizard that imports Amazon games into the library, then saves them and downloads media.
 * OnSelect refuses to start while another working process is visible, but a running bulk image
 * queue does not block it. Once the wizard is confirmed, a background job takes the
 * AmazonImportTask from the game-select page. ImportAmazonGames fills that task's Games and Errors
 * and sets its cancel flag. FinalizeImportingGames then reads the same task, lets the user keep or
 * drop the results, adds the games to DataManager, syncs and saves. Image downloading is processed
 * after the import succeeds or fails.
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
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using System.Windows.Interop;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImportAmazonGamesMenuAction : WorkingMenuActionBase
    {
        #region MenuActionBase Overrides

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A visible working panel normally means some process is running. The exception is
                // a running image-download queue, which is stopped after the wizard is confirmed.
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                ShowAmazonGamesImportUi();
            }
        }

        #endregion MenuActionBase Overrides

        #region Private

        private void ShowAmazonGamesImportUi()
        {
            // The wizard receives the pages in this list order.
            var pages = new List<WizardPageViewModelBase>()
            {
                new WizardTextPageViewModel(Strings.MessageWelcomeImportAmazonGamesWizard, Strings.MessageWelcomeDescriptionImportAmazonWizard, false),
                new ImportWizardPlatformSelectViewModel("Windows"),
                new AmazonImportMetadataOptionsViewModel(),
                new ImportWizardImageTypesViewModel(GetImageTypeOptions()),
                new ImportWizardEmuMoviesViewModel(),
                new AmazonImportCustomOptionsViewModel(),
                new AmazonImportAccountParseViewModel(),
                new AmazonImportGameSelectViewModel(),
                new AmazonImportNoAccessViewModel(),
                new AmazonImportNoGamesFoundViewModel(),
            };

            var wizard = new WizardViewModel(Strings.LabelImportAmazonGamesWizard, new BitmapImage(new Uri("pack://application:,,,/WpfResources/AmazonGames.png")), ResizeMode.NoResize, pages);
            // The import proceeds only when ShowDialog returns true; false or null ends here
            // without side effects.
            Threading.Invoke(() =>
            {
                if (new WindowManager().ShowDialog(wizard) ?? false)
                {
                    // The working panel is about to be reused for the import, so an active image
                    // queue is stopped and its panel hidden first.
                    if (BulkImageDownloader.ProcessingQueue)
                    {
                        BulkImageDownloader.StopProcessingQueue();
                        App.MainViewModel.WorkingViewModel.Hide();
                    }
                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
                    Threading.Queue(() =>
                    {
                        Thread.Sleep(100);
                        // The null-conditional call yields null when the wizard has no game-select
                        // page; in that case no import or finalize runs.
                        var config = wizard.GetPage<AmazonImportGameSelectViewModel>()?.GetTask();
                        if (config != null)
                        {
                            try
                            {
                                ImportAmazonGames(config);
                            }
                            catch (Exception ex)
                            {
                                // The error box is marshalled to the UI thread.
                                // FinalizeImportingGames is skipped on this path, so no games are
                                // added to the library.
                                Threading.Invoke(() => MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, ex.Message)));
                                App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                                App.MainViewModel.WorkingViewModel.Hide();
                                ImageDownloaderHelp.ProcessQueue();
                                return;
                            }
                            Thread.Sleep(100);
                            FinalizeImportingGames(config);
                            // Media processing starts only when the downloader reports queued
                            // work.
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
        /// Builds the image-type choices as name and preselected pairs. Standard types are included
        /// except integration types, followed by three Amazon types and the theme-video option.
        /// </summary>
        private static KeyValuePair<string, bool>[] GetImageTypeOptions()
        {
            var values = new List<KeyValuePair<string, bool>>();
            foreach (var imageType in ImageTypes.GetList())
            {
                if (!ImageTypes.IntegrationImageTypes().Contains(imageType))
                {
                    values.Add(new KeyValuePair<string, bool>(imageType, Root.DataManager.ShouldSelectImageType(imageType)));
                }
            }

            values.Add(new KeyValuePair<string, bool>("Amazon Screenshot", Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Screenshot", out var amazonScreenshot) ? amazonScreenshot.IsDefault : true));
            values.Add(new KeyValuePair<string, bool>("Amazon Background", !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Background", out var amazonBackground) || amazonBackground.IsDefault));
            values.Add(new KeyValuePair<string, bool>("Amazon Poster", !Root.DataManager.ImageTypeSettings.TryGetValue("Amazon Poster", out var amazonPoster) || amazonPoster.IsDefault));
            values.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));
            return values.ToArray();
        }

        private void ImportAmazonGames(AmazonImportTask task)
        {
            // Both stay null when theme videos were not requested or the lookup threw. A lookup
            // failure is only recorded as an error, and the import continues.
            Dictionary<string, List<string>> developers = null;
            string hash = null;
            try
            {
                if (task.DownloadBigBoxCinematixGameThemeVideo)
                {
                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos, string.Empty);
                    // The first argument is Root.Graphing.Id as a string only when that call
                    // returns true, otherwise null. Because hash is passed by ref, whatever value
                    // the call leaves in it is handed to every GetGame call.
                    developers = LocalDb.GetGameThemeVideosList(!global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy() ? null : Root.Graphing.Id.ToString(), ref hash);
                }
            }
            catch (Exception ex)
            {
                App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos, ex.Message));
            }

            if (task.SearchLocalDb)
            {
                App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);
                if (LocalDbWindows.NeedsUpdate)
                {
                    try
                    {
                        // Above 0.98, the display switches to indeterminate. Otherwise it shows a
                        // fraction of 1; for example, 0.5 reports half done. The second callback
                        // lets the download poll the working panel's Cancelled flag.
                        LocalDbWindows.DownloadUpdate(progress =>
                        {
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
                    catch (Exception ex)
                    {
                        App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated, ex.Message));
                    }
                }
                // Cancelling during the metadata update returns before any game is imported.
                // Finalize then sees zero games, so it simply refreshes the sidebar and hides the
                // panel.
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    task.Cancelled = true;
                    return;
                }

                // Runs only when a local database search was requested.
                LocalDb.ForcePopulate();
            }

            if (App.MainViewModel.WorkingViewModel.Cancelled)
            {
                task.Cancelled = true;
                return;
            }

            var index = 0;
            // The total across all platforms is the progress denominator. For example, platforms
            // with 3 and 2 operations give count 5, and index keeps rising across both.
            var count = task.Operations.Sum(o => o.Value.Count);

            task.AdditionalAppsCreated = 0;
            foreach (var platform in task.Operations.Keys)
            {
                // A return inside this lambda skips only the current operation. After
                // cancellation, each remaining operation hits the check and returns.
                Threading.ForEach(task.Operations[platform], operationBase =>
                {
                    index++;
                    // Operations of other types still advance index but are otherwise ignored.
                    if (operationBase is AmazonImportOperation operation)
                    {
                        if (App.MainViewModel.WorkingViewModel.Cancelled)
                        {
                            task.Cancelled = true;
                            return;
                        }

                        App.MainViewModel.WorkingViewModel.ReportProgress(index, count, string.Format(CultureInfo.CurrentCulture, Strings.MessageImporting, operation.Name), "");

                        try
                        {
                            // Each game gets a fresh empty EmuMovies result list; a null result is
                            // not added.
                            var game = GetGame(operation, task, new List<EmuMoviesSearchResult>(), platform, developers, hash);
                            if (game != null)
                            {
                                task.Games.Add(game);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure is recorded against the operation's file name, and the
                            // loop moves on to the next operation.
                            App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotImportGame, Path.GetFileName(operation.FilePath), ex.Message));
                        }
                    }
                });

                // This check runs once per platform, after that platform's operations, and passes
                // the whole accumulated task.Games.
                if (task.EmuMoviesMediaTypes.Count > 0)
                {
                    BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
                }
            }
        }

        /// <summary>
        /// The parameter is cast to AmazonImportTask, so any other type throws here.
        /// </summary>
        private static void FinalizeImportingGames(object value)
        {
            var task = (AmazonImportTask)value;
            if (task.Cancelled)
            {
                // With no games, result stays None and the prompt is skipped. With games, only a
                // No answer discards them; any other answer keeps them.
                var result = MessageBoxResult.None;
                if (task.Games.Count > 0)
                {
                    Threading.Invoke(() => result = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes));
                }
                if (task.Games.Count == 0 || result == MessageBoxResult.No)
                {
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                    App.MainViewModel.WorkingViewModel.Hide();
                    return;
                }
            }

            if (task.Errors.Count > 0)
            {
                // The form lists every recorded error. Choosing No discards the whole import; any
                // other result continues to save.
                using (var form = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred, Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray()))
                {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.No)
                    {
                        App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                        App.MainViewModel.WorkingViewModel.Hide();
                        return;
                    }
                }
            }

            Root.DataManager.ReloadIfNeeded();
            foreach (var game in task.Games)
            {
                if (game != null)
                {
                    // A game whose Id is already present is left as it is.
                    Root.DataManager.Games.TryAdd(game.Id, game);
                }
            }

            // Cloud sync runs before the save, so the saved data includes the newly added games
            // after the sync.
            Root.DataManager.SyncCloudData(true, true);
            Root.DataManager.Save(true);

            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            App.MainViewModel.WorkingViewModel.Hide();
            // The summary is queued after the panel is hidden. The longer message is used only
            // when additional apps or updated records were counted.
            Threading.PriorityQueue(() =>
            {
                if (task.AdditionalAppsCreated > 0 || task.RecordsUpdated > 0)
                {
                    Threading.Invoke(() =>
                    {
                        MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesAppsUpdatesImportedSuccessfullyDownloadingMedia, task.Games.Count, task.AdditionalAppsCreated, task.RecordsUpdated));
                    });
                }
                else
                {
                    Threading.Invoke(() =>
                    {
                        MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia, task.Games.Count));
                    });
                }
            });
        }

        public static void Go()
        {
            // Convenience entry point that runs the same path as choosing the menu item, on a new
            // instance.
            new ImportAmazonGamesMenuAction().OnSelect();
        }

        #endregion Private
    }
}
