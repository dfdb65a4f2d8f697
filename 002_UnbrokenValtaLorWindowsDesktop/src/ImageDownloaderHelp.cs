/*
 * Runs one bulk image download in the background and reports its progress and outcome through the
 * main window's working panel and message boxes. ProcessQueue starts a run only when the
 * downloader has queued work and is not already running. It hands BulkImageDownloader a
 * cancellation check, two progress callbacks and UpdateGameImage as the per-image callback.
 * OnImageDownloadError collects errors during the run, and a summary is shown once the run returns
 * true. UpdateGameImage refreshes a game's box in the boxes view when the downloaded image type is
 * one the current image group displays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public static class ImageDownloaderHelp
    {
        public static void ProcessQueue()
        {
            // Repeated calls while a run is in progress do nothing, so at most one run is started
            // from here at a time.
            if (BulkImageDownloader.RequiresProcessing && !BulkImageDownloader.ProcessingQueue)
            {
                // Earlier errors are cleared before the run is queued, so the summary lists only
                // errors from this run.
                App.MainViewModel?.WorkingViewModel?.Errors?.Clear();
                Threading.PriorityQueue(() =>
                {
                    // Subscribe to image download "error" event
                    BulkImageDownloader.ErrorCaught -= OnImageDownloadError;
                    // Removing before adding keeps the handler attached exactly once across
                    // repeated runs; removing a handler that is not attached has no effect.
                    BulkImageDownloader.ErrorCaught += OnImageDownloadError;

                    var result = BulkImageDownloader.ProcessQueue(() =>
                        {
                            // Cancellation check
                            return App.MainViewModel.WorkingViewModel.Cancelled;
                        }, App.MainViewModel.ImageGroup, (top, btm) =>
                        {
                            // Indeterminate progress
                            if (!App.MainViewModel.WorkingViewModel.Cancelled && BulkImageDownloader.ProcessingQueue)
                            {
                                // The first report opens the panel with Show and later reports
                                // update it with Report; nothing is shown once the user has
                                // cancelled or the downloader has stopped processing.
                                if (App.MainViewModel.WorkingVisible)
                                    App.MainViewModel.WorkingViewModel.ReportIndeterminate(top, btm);
                                else
                                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(top, btm);
                            }
                        }, (top, btm, curr, total) =>
                        {
                            // Determinate progress
                            if (!App.MainViewModel.WorkingViewModel.Cancelled && BulkImageDownloader.ProcessingQueue)
                            {
                                // Same visibility rule as the indeterminate case, with a current
                                // and total count for a progress bar.
                                if (!App.MainViewModel.WorkingVisible)
                                    App.MainViewModel.WorkingViewModel.ShowProgress(curr, total, top, btm);
                                else
                                    App.MainViewModel.WorkingViewModel.ReportProgress(curr, total, top, btm);
                            }
                        }, UpdateGameImage);

                    // The summary and the counter reset happen only when ProcessQueue returns
                    // true.
                    if (result)
                    {
                        // Process download errors
                        var errors = new List<string>();
                        // Errors are copied into a local list before the panel is hidden, and the
                        // dialog shows that copy.
                        if (App.MainViewModel.WorkingViewModel.Errors != null)
                            errors.AddRange(App.MainViewModel.WorkingViewModel.Errors);
                        App.MainViewModel.WorkingViewModel.Hide();
                        if (errors.Count > 0)
                        {
                            // The prompt runs on the dispatcher at Input priority and defaults to
                            // No; only a Yes answer opens the error list form.
                            Threading.Invoke(() =>
                            {
                                if (MessageBoxManager.PromptYesNo(string.Format(Properties.Strings.MessageMediaItemsSuccessfullyDownloadedWithErrors, BulkImageDownloader.SuccessfulDownloads), DialogTheming.Controls.MessageBoxResult.No) == DialogTheming.Controls.MessageBoxResult.Yes)
                                    using (var form = new Unbroken.ValtaLor.Windows.Desktop.Forms.ErrorsForm(Properties.Strings.MessageFollowingErrorsOccurred, errors.ToArray()))
                                        form.ShowDialog();
                            }, DispatcherPriority.Input);
                        }
                        else if (BulkImageDownloader.SuccessfulDownloads > 0)
                        {
                            // The success message appears only when there were no errors and at
                            // least one download succeeded, so a run with zero successes and no
                            // errors shows nothing.
                            Threading.Invoke(() =>
                            {
                                MessageBoxManager.ShowInfo(string.Format(Properties.Strings.MessageMediaItemsSuccessfullyDownloaded, BulkImageDownloader.SuccessfulDownloads));
                            }, DispatcherPriority.Input);
                        }
                        // The count is reset so the next run's message counts only its own
                        // downloads.
                        BulkImageDownloader.SuccessfulDownloads = 0;
                    }
                });
            }
        }

        /// <summary>
        /// Each raised error event forwards the downloader's current Errors value to the working
        /// panel.
        /// </summary>
        static void OnImageDownloadError()
        {
            App.MainViewModel.WorkingViewModel.AddError(BulkImageDownloader.Errors, null);
        }

        /// <summary>
        /// Queues a box for redraw only if the content view is the boxes view, the game has a box
        /// item there, and imageType belongs to the current group; otherwise it returns without
        /// effect.
        /// </summary>
        public static void UpdateGameImage(Game game, string imageType)
        {

            if (App.MainViewModel.ContentViewModel is BoxesContentViewModel viewModel)
            {
                // Takes the first box item whose Game equals the given game.
                var item = viewModel.Items?.Where(i => i is BoxItemViewModel).OfType<BoxItemViewModel>().FirstOrDefault(i => i.Game == game);
                if (item == null)
                {
                    return;
                }

                var images = new List<string>();
                // Maps the group name to the image types that group displays; an unlisted group
                // leaves the list empty, so no refresh happens. For example, group "Clear Logos"
                // with imageType "Clear Logo" matches and refreshes the box.
                switch (App.MainViewModel.ImageGroup)
                {
                    case "Boxes":
                        images.AddRange(Root.DataManager.Settings.FrontImageTypes);
                        break;
                    case "3D Boxes":
                        images.AddRange(Root.DataManager.Settings.Box3DImageTypes);
                        break;
                    case "Screenshots":
                        images.AddRange(Root.DataManager.Settings.ScreenshotImageTypes);
                        break;
                    case "Clear Logos":
                        images.Add("Clear Logo");
                        break;
                    case "Carts":
                        images.AddRange(Root.DataManager.Settings.CartFrontImageTypes);
                        break;
                    case "3D Carts":
                        images.AddRange(Root.DataManager.Settings.Cart3DImageTypes);
                        break;
                    case "Marquees":
                        images.AddRange(Root.DataManager.Settings.MarqueeImageTypes);
                        break;
                    case "Steam Banners":
                        images.Add("Steam Banner");
                        break;
                    case "Backgrounds":
                        images.AddRange(Root.DataManager.Settings.BackgroundImageTypes);
                        break;
                }

                if (images.Contains(imageType))
                {
                    // The game's image caches are cleared before the box item is queued with
                    // BoxImageCache.
                    game.ClearAllImageCaches();
                    BoxImageCache.Queue(item);
                }
            }
        }
    }
}
