/*
 * Runs a modal window that downloads a metadata zip into a Metadata folder under the application
 * root, shows its byte progress, then unpacks it and records the update. The constructor wires the
 * downloader's events; AttachView ties the download to the window, starting it when the window
 * loads and cancelling it when the window closes. On success the archive is extracted and deleted,
 * the settings are saved and a metadata refresh is forced before the dialog closes with true.
 * Failures show an error and close with false, and m_IsCanceled keeps any result from being set
 * once the window has closed.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class DownloadMetadataViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Set only by the window's Closed handler; every DialogResult assignment checks it first,
        /// so nothing is set on a window that is already closed.
        /// </summary>
        private bool m_IsCanceled;
        /// <summary>
        /// Starts at 1 so the progress bar has a nonzero range before the first progress event
        /// arrives.
        /// </summary>
        private int m_ProgressMaximum = 1;
        private int m_ProgressPercentage;
        /// <summary>
        /// Holds the first Window passed to AttachView; later calls keep it unchanged.
        /// </summary>
        private Window m_View;

        private readonly RushDownloader m_Downloader;
        private readonly string m_TargetFolder;
        private readonly string m_ZipFile;

        #endregion Private Fields

        #region Public Properties

        public string CancelLabel { get { return Strings.LabelCancel; } }
        public string Message { get { return Strings.MessagePleaseWaitWhileMetadataRefreshed; } }

        public int ProgressMaximum
        {
            get
            {
                return m_ProgressMaximum;
            }

            set
            {
                m_ProgressMaximum = value;
                NotifyOfPropertyChange(() => ProgressMaximum);
            }
        }

        public int ProgressValue
        {
            get
            {
                return m_ProgressPercentage;
            }

            set
            {
                m_ProgressPercentage = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }
        public string WindowTitle { get { return Strings.LabelDownloadingLatestMetadata; } }

        #endregion Public Properties

        #region Public Constructors

        public DownloadMetadataViewModel()
        {
            m_ProgressMaximum = 1;
            m_TargetFolder = Path.Combine(NamingHelper.RootFolder, "Metadata");
            m_ZipFile = Path.Combine(m_TargetFolder, "Metadata.zip");
            m_Downloader = new RushDownloader("https://gamesdb.example/Metadata.zip", m_ZipFile, 8, 1024 * 1024);
            m_Downloader.Progress += targetDownload_Progress;
            m_Downloader.Failed += targetDownload_Failed;
            m_Downloader.Completed += targetDownload_Completed;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Stops the transfer, then closes the dialog with false; if the window has already closed,
        /// only the download is cancelled.
        /// </summary>
        public void Cancel()
        {
            m_Downloader.Cancel();
            if (!m_IsCanceled && m_View != null)
                m_View.DialogResult = false;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Extraction, settings and the refresh run here, and only the closing step is passed
        /// through Threading.Invoke so the window is updated through the dispatcher.
        /// </summary>
        private void targetDownload_Completed(object sender, EventArgs e)
        {
            SevenZip.Extract(m_ZipFile, m_TargetFolder);
            try
            {
                // A failed delete is logged and ignored, because the extracted files are already
                // in place and the update should still be recorded.
                File.Delete(m_ZipFile);
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
            }

            Root.DataManager.Settings.LastMetadataVersion = Root.Version;
            Root.DataManager.Settings.LastMetadataUpdate = DateTime.Now;
            Root.DataManager.Save(true);
            LocalDbWindows.ForceMetadataRefresh();
            Threading.Invoke(RefreshComplete, System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Shows the download error and closes the dialog with false through the dispatcher; no
        /// retry is attempted.
        /// </summary>
        private void targetDownload_Failed(object sender, EventArgs e)
        {
            Threading.Invoke(CheckForNextVersion, System.Windows.Threading.DispatcherPriority.Input);
        }

        private void targetDownload_Progress(object sender, EventArgs e)
        {
            // Maps bytes straight onto the bar, for example 5,000,000 of 20,000,000 bytes puts it
            // a quarter full; the fallbacks give a 0-of-1 bar.
            ProgressMaximum = Convert.ToInt32(m_Downloader?.FileLength ?? 1);
            ProgressValue = Convert.ToInt32(m_Downloader?.ProgressBytes ?? 0);
        }

        private void RefreshComplete()
        {
            if (!m_IsCanceled && m_View != null)
                m_View.DialogResult = true;
        }

        private void CheckForNextVersion()
        {
            MessageBoxManager.ShowError(
                String.Format(CultureInfo.CurrentCulture, Strings.ErrorUnableToDownloadMetadata, Strings.ErrorRushDownloadFailed));
            if (!m_IsCanceled && m_View != null)
                m_View.DialogResult = false;
        }

        #endregion Private Methods

        #region ViewModelBase

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            // Only the first attached window gets the handlers, so the download cannot be started
            // twice.
            if (m_View == null)
            {
                if (view is Window)
                {
                    m_View = (Window)view;
                    ((Window)view).Closed += async (a, b) =>
                    {
                        // Marks the dialog cancelled before stopping the download, so later
                        // completion or failure callbacks leave DialogResult alone.
                        m_IsCanceled = true;
                        m_Downloader?.Cancel();
                    };
                    ((Window)view).Loaded += (sender, args) =>
                    {
                        try
                        {
                            // Removes a leftover archive so the new download does not start on top
                            // of an old file.
                            if (File.Exists(m_ZipFile))
                                File.Delete(m_ZipFile);

                            m_Downloader.DownloadFile(false);
                        }
                        catch (Exception ex)
                        {
                            // Errors thrown while starting the download are shown with their
                            // message, then the dialog closes with false.
                            MessageBoxManager.ShowError(String.Format(CultureInfo.CurrentCulture, Strings.ErrorUnableToDownloadMetadata, ex.Message));
                            if (!m_IsCanceled && m_View != null)
                                ((Window)view).DialogResult = false;
                        }
                    };
                }
            }
        }

        #endregion ViewModelBase
    }
}
