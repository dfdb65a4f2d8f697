/*
 * Downloads an update from a URL to a temporary file, moves it into an "Updates" folder under
 * NamingHelper.RootFolder, and closes the dialog view with a result. The constructor wires the
 * downloader's Completed, Failed and Progress events, but the download starts only when an
 * attached view raises Loaded. When the download completes, the temp file replaces any earlier
 * file at FilePath. When it fails, the temp file is removed and an error is shown. Progress is
 * exposed in whole millions of bytes through change-notifying properties for a progress bar.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;

    /// <summary>
    /// The view model for the update downloader.
    /// </summary>
    public class UpdaterViewModel : ViewModelBase
    {
        private readonly RushDownloader downloader;
        private bool isViewLoaded;
        private int maxProgress;
        private int progress;
        private readonly string filePath;

        /// <summary>
        /// Gets the label for the Cancel button.
        /// </summary>
        public string CancelLabel
        {
            get { return Strings.LabelCancel; }
        }


        /// <summary>
        /// Gets the path to the downloaded file.
        /// </summary>
        public string FilePath
        {
            get { return this.filePath; }
        }

        /// <summary>
        /// Gets the message being displayed by the view.
        /// </summary>
        public string Message
        {
            get { return Strings.MessagePleaseWaitWhileNextVersionDownloading; }
        }

        /// <summary>
        /// Gets or sets the maximum value for the progress bar.
        /// </summary>
        public int ProgressMaximum
        {
            get
            {
                return this.maxProgress;
            }
            set
            {
                this.maxProgress = value;
                this.NotifyOfPropertyChange(() => this.ProgressMaximum);
            }
        }

        /// <summary>
        /// Gets or sets the progress indicator value.
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return this.progress;
            }
            set
            {
                this.progress = value;
                this.NotifyOfPropertyChange(() => this.ProgressValue);
            }
        }

        /// <summary>
        /// Gets the title of the window.
        /// </summary>
        public string WindowTitle
        {
            get { return Strings.LabelDownloadingUpdate; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdaterViewModel"/> class.
        /// </summary>
        public UpdaterViewModel(Uri url, string fileName)
        {
            // Until the first Progress event arrives, the bar shows value 0 of maximum 1.
            this.maxProgress = 1;
            var targetFolder = Path.Combine(NamingHelper.RootFolder, "Updates");
            var tempPath = Paths.GetTempFilePath();
            // The download writes to tempPath, and only a completed download is moved to this
            // path.
            this.filePath = Path.Combine(targetFolder, fileName);
            this.downloader = new RushDownloader(url.ToString(),
                tempPath, 8, 1048576, "Auto-Updates", default);
            this.downloader.Completed += (sender, args) =>
            {
                // File.Move throws if the destination exists, so an earlier file at FilePath is
                // deleted first.
                if (File.Exists(this.FilePath))
                {
                    File.Delete(this.FilePath);
                }

                if (!Directory.Exists(targetFolder))
                {
                    Paths.CreateDirectory(targetFolder);
                }

                File.Move(tempPath, this.FilePath);
                if (this.View is Window window)
                {
                    // On a window shown with ShowDialog, setting DialogResult closes it, and
                    // ShowDialog returns this value to the caller.
                    Threading.Invoke(() => window.DialogResult = true, DispatcherPriority.Input);
                }
            };
            this.downloader.Failed += (sender, args) =>
            {
                // No move has happened yet, so only the temporary file is removed and FilePath
                // keeps whatever it held before.
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }

                // The message is always formatted with the fixed text "Connection error", whatever
                // caused the failure.
                MessageBoxManager.ShowError(string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.ErrorUnableToDownloadUpdate,
                    "Connection error"));
                if (this.View is Window window)
                {
                    Threading.Invoke(() => window.DialogResult = false, DispatcherPriority.Input);
                }
            };
            this.downloader.Progress += this.Downloader_Progress;
        }

        /// <inheritdoc />
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            // The isViewLoaded flag means the Loaded handler is attached once, even if AttachView
            // runs again, so this handler cannot start DownloadFile twice.
            if (!this.isViewLoaded && view is FrameworkElement frameworkElement)
            {
                this.isViewLoaded = true;
                frameworkElement.Loaded += this.View_Loaded;
            }
        }

        /// <summary>
        /// Closes the view with cancel.
        /// </summary>
        public void Cancel()
        {
            // The downloader is stopped before the window is closed with false. If no Window is
            // attached, only the download is cancelled.
            this.downloader.Cancel();
            if (!(this.View is Window window))
            {
                return;
            }

            window.DialogResult = false;
        }

        private void Downloader_Progress(object sender, EventArgs e)
        {
            // Integer division truncates. For example, a FileLength of 25,500,000 gives a maximum
            // of 25, and 12,999,999 ProgressBytes gives a value of 12.
            this.ProgressMaximum = (int) (this.downloader.FileLength / 1000000);
            this.ProgressValue = (int) (this.downloader.ProgressBytes / 1000000);
        }

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            // Constructing the view model starts no download. The transfer begins only here, once
            // the view has loaded.
            this.downloader.DownloadFile(false);
        }
    }
}
