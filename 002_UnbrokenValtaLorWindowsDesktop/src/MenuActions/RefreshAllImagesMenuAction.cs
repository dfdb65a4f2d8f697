/*
 * Clears both on-disk image cache folders, refreshes the UI and then restarts image downloading.
 * OnSelect refuses while another working process is visible, unless the bulk downloader's queue is
 * the one running, and otherwise queues ClearImageCaches. That method stops the downloader queue,
 * shows an indeterminate progress message, deletes the top-level files of each folder, repopulates
 * the side bar, hides the progress, runs the optional callback and finally calls
 * ImageDownloaderHelp.ProcessQueue.
 */
using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class RefreshAllImagesMenuAction : MenuActionBase
    {
        readonly Action onCompleteCallback;
        public RefreshAllImagesMenuAction(Action onComplete = null)
        {
            onCompleteCallback = onComplete;
        }
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // A visible working panel blocks the action only when the downloader queue is not
                // what is running, since that queue is stopped below anyway.
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                Threading.Queue(ClearImageCaches);
            }
        }

        public static void Go()
        {
            new RefreshAllImagesMenuAction().OnSelect();
        }

        public static void Go(Action onComplete)
        {
            new RefreshAllImagesMenuAction(onComplete).OnSelect();
        }

        void ClearImageCaches()
        {
            BulkImageDownloader.StopProcessingQueue();

            // Hides whatever progress is showing before the cache message replaces it.
            App.MainViewModel.WorkingViewModel.Hide();

            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageClearingImageCache);

            // Delete the cache files
            var cachedLocalFiles = Paths.GetFolderFiles(Paths.GetBigBoxImagesCacheFolderPath(), "*.*", SearchOption.TopDirectoryOnly);
            // A file that fails to delete is logged and skipped, so one locked file does not stop
            // the rest.
            foreach (var cachedLocalFile in cachedLocalFiles)
            {
                try
                {
                    File.Delete(cachedLocalFile);
                }
                catch (Exception e)
                {
                    Root.Logging.PublishIgnoredException(e);
                }
            }
            cachedLocalFiles = Paths.GetFolderFiles(Paths.GetValtaLorImagesCacheFolderPath(), "*.*", SearchOption.TopDirectoryOnly);
            foreach (var cachedLocalFile in cachedLocalFiles)
            {
                try
                {
                    File.Delete(cachedLocalFile);
                }
                catch (Exception e)
                {
                    Root.Logging.PublishIgnoredException(e);
                }
            }

            // Refresh all UI
            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            App.MainViewModel.WorkingViewModel.Hide();
            
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
            }

            ImageDownloaderHelp.ProcessQueue();
        }
    }
}
