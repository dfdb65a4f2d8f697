/*
 * Installs RetroArch as an emulator from a menu choice. OnSelect refuses while a working process
 * other than the bulk image downloader is visible; if the downloader is running, it stops it
 * first. It then queues Install, which shows the working panel, calls Run to download and install,
 * and then FinishUp to save, refresh the sidebar and show the outcome. Run records the outcome in
 * _cancelled and _error, which ShowResult reads on the UI thread.
 */
using System;
using System.Globalization;
using System.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class InstallRetroArchMenuAction : WorkingMenuActionBase
    {
        /// <summary>
        /// Run sets these on the queued thread and ShowResult reads them. They are never reset, so
        /// each instance serves one install, and Go creates a new one each time.
        /// </summary>
        private bool _cancelled;
        private Exception _error;

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
                    return;
                }
                if (BulkImageDownloader.ProcessingQueue)
                {
                    BulkImageDownloader.StopProcessingQueue();
                    App.MainViewModel.WorkingViewModel.Hide();
                }
                Threading.Queue(Install);
            }
        }

        public static void Go()
        {
            new InstallRetroArchMenuAction().OnSelect();
        }

        private void FinishUp()
        {
            App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.LabelFinishingUp, string.Empty);
            // The data is saved even after a cancel or a failure.
            Root.DataManager.Save(true);
            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            App.MainViewModel.WorkingViewModel.Hide();
            Threading.Invoke(ShowResult);
        }

        protected void Run()
        {
            try
            {
                // The two delegates send download progress to the working panel and let the
                // installer poll for cancellation. If a cancel is seen after the call, the
                // emulator is not added.
                Emulator item = RetroArch.DownloadAndInstall(ReportDownloadProgress, IsCancelled, true, null, null);
                if (App.MainViewModel.WorkingViewModel.Cancelled)
                {
                    _cancelled = true;
                    return;
                }
                // TryAdd is keyed by Id, so an emulator whose Id already exists is not added
                // again.
                Root.DataManager.Emulators.TryAdd(item.Id, item);
            }
            catch (Exception exception)
            {
                _error = exception;
            }
            // A cancel seen after a failure still sets _cancelled, but ShowResult checks _error
            // first and reports the error.
            if (App.MainViewModel.WorkingViewModel.Cancelled)
            {
                _cancelled = true;
            }
        }
        private void Install()
        {
            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelDownloadingRetroArch, string.Empty);
            System.Threading.Thread.Sleep(100);
            Run();
            System.Threading.Thread.Sleep(100);
            FinishUp();
            if (BulkImageDownloader.RequiresProcessing)
            {
                App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess, null);
                ImageDownloaderHelp.ProcessQueue();
            }
        }

        private void ShowResult()
        {
            // A cancelled install without an error shows no message at all.
            if (_error == null)
            {
                if (!_cancelled)
                {
                    MessageBoxManager.ShowInfo(Strings.MessageRetroArchInstalledSuccessfully);
                }
            }
            else
            {
                MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorInstallingRetroArch, _error.Message));
            }
        }

        private void ReportDownloadProgress(double progress)
        {
            App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1.0, Strings.LabelDownloadingRetroArch, string.Empty);
        }

        private bool IsCancelled()
        {
            return App.MainViewModel.WorkingViewModel.Cancelled;
        }
    }
}
