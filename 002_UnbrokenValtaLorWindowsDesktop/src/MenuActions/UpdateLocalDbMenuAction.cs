/*
 * Downloads a metadata zip into the Metadata folder under the root folder and extracts it into a
 * new temp folder. It then moves each extracted file over the matching file in Metadata, records
 * the update in settings and forces a metadata refresh. OnSelect deletes any leftover zip,
 * subscribes the three downloader events and starts the download. OnDownloadProgress,
 * OnDownloadCompleted and OnDownloadFailed then drive the working-view UI and the image download
 * queue. The image queue is stopped before the download and restarted through
 * ImageDownloaderHelp.ProcessQueue on completion or failure.
 */
using System;
using System.Globalization;
using System.IO;
using Root = Unbroken.ValtaLor.Windows.Root;
using NamingHelper = Unbroken.ValtaLor.NamingHelper;
using Unbroken;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public class UpdateLocalDbMenuAction : MenuActionBase
  {
    private readonly RushDownloader downloader;
    private readonly string metadataFolder;
    private readonly string metadataZipPath;
    /// <summary>
    /// Reset to false at each OnSelect and set on the first progress event seen after the working
    /// view reports cancelled. Later progress events in the same run then skip the hide, cancel and
    /// message steps, so the user sees the cancel notice once.
    /// </summary>
    private bool cancelHandled;

    public UpdateLocalDbMenuAction()
    {
      this.metadataFolder = Path.Combine(NamingHelper.RootFolder, "Metadata");
      // The zip is downloaded into the same Metadata folder that the extracted files are later
      // moved into.
      this.metadataZipPath = Path.Combine(this.metadataFolder, "Metadata.zip");
      this.downloader = new RushDownloader("https://gamesdb.app-site.example/Metadata.zip", this.metadataZipPath, 8, 1048576L, (string) null, new TimeSpan());
    }

    public override void OnSelect()
    {
      // Refuses to start while the working view is busy with another job. If the visible work is
      // the bulk image queue, the update goes ahead and that queue is stopped below.
      if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
      {
        MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
      }
      else
      {
        try
        {
          // Removes a zip left by an earlier run so the download writes to an empty target.
          if (System.IO.File.Exists(this.metadataZipPath))
            System.IO.File.Delete(this.metadataZipPath);
          this.cancelHandled = false;
          this.downloader.Progress += new EventHandler(this.OnDownloadProgress);
          this.downloader.Completed += new EventHandler(this.OnDownloadCompleted);
          this.downloader.Failed += new EventHandler(this.OnDownloadFailed);
          BulkImageDownloader.StopProcessingQueue();
          App.MainViewModel.WorkingViewModel.Hide();
          this.downloader.DownloadFile(false);
          // Shows the bar at 0 of 1 until the first progress event replaces it with byte counts.
          App.MainViewModel.WorkingViewModel.ShowProgress(0.0, 1.0, Strings.MessageRefreshingLocalMetadata, string.Empty);
        }
        catch (Exception ex)
        {
          // Catches failures from deleting the old zip or starting the download and reports them
          // with the exception text.
          MessageBoxManager.ShowError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.ErrorUnableToDownloadMetadata, (object) ex.Message));
        }
      }
    }

    /// <summary>
    /// Failure path: hides the working view, restarts the image queue and shows the error through
    /// the dispatcher at Input priority.
    /// </summary>
    private void OnDownloadFailed(object sender, EventArgs e)
    {
      App.MainViewModel.WorkingViewModel.Hide();
      ImageDownloaderHelp.ProcessQueue();
      Threading.Invoke(() => MessageBoxManager.ShowError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.ErrorCouldNotConnectToValtaLorGamesDatabase, Array.Empty<object>())), System.Windows.Threading.DispatcherPriority.Input);
    }

    private void OnDownloadCompleted(object sender, EventArgs e)
    {
      string tempFolderPath = Paths.GetTempFolderPath();
      Guid guid = Guid.NewGuid();
      // A GUID with its hyphens removed gives a 32-character hex folder name, for example
      // 3f2504e04f8911d39a0c0305e82c3301, so each extraction lands in a fresh folder under the
      // temp path.
      string targetDirectory = Path.Combine(tempFolderPath, guid.ToString().Replace("-", ""));
      // Extracts with no progress callback and no cancel check. A false result takes the else
      // branch, which reports an extraction error.
      if (SevenZip.Extract(this.metadataZipPath, targetDirectory, (Action<int>) null, (Func<bool>) null))
      {
        try
        {
          // If the zip cannot be deleted, the exception is logged and ignored, and the extracted
          // files are still installed.
          System.IO.File.Delete(this.metadataZipPath);
        }
        catch (Exception ex)
        {
          Root.Logging.PublishIgnoredException(ex, (string) null);
        }
        foreach (string file in Directory.EnumerateFiles(targetDirectory))
        {
          string destFileName = Path.Combine(NamingHelper.RootFolder, "Metadata", Path.GetFileName(file));
          try
          {
            // File.Move cannot overwrite an existing file, so an existing file is swapped in with
            // File.Replace and no backup copy. A failure on one file is logged and the loop moves
            // on to the next.
            if (!System.IO.File.Exists(destFileName))
              System.IO.File.Move(file, destFileName);
            else
              System.IO.File.Replace(file, destFileName, (string) null);
          }
          catch (Exception ex)
          {
            Root.Logging.PublishIgnoredException(ex, (string) null);
          }
        }
        // The version and time are stamped after the loop even if some files failed to move. They
        // are then saved, and ForceMetadataRefresh is called.
        Root.DataManager.Settings.LastMetadataVersion = Root.Version;
        Root.DataManager.Settings.LastMetadataUpdate = DateTime.Now;
        Root.DataManager.Save(true);
        LocalDbWindows.ForceMetadataRefresh();
        App.MainViewModel.WorkingViewModel.Hide();
        ImageDownloaderHelp.ProcessQueue();
        Threading.Invoke(() => MessageBoxManager.ShowInfo(Strings.MessageLocalDBUpdateComplete), System.Windows.Threading.DispatcherPriority.Input);
      }
      else
      {
        App.MainViewModel.WorkingViewModel.Hide();
        ImageDownloaderHelp.ProcessQueue();
        Threading.Invoke(() => MessageBoxManager.ShowError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Strings.ErrorUnableToDownloadMetadata, (object) Strings.ErrorMetadataExtractionFailed)), System.Windows.Threading.DispatcherPriority.Input);
      }
    }

    private void OnDownloadProgress(object sender, EventArgs e)
    {
      if (!App.MainViewModel.WorkingViewModel.Cancelled)
      {
        // Reports the bytes received so far against the total file length from the downloader.
        App.MainViewModel.WorkingViewModel.ReportProgress(this.downloader.ProgressBytes, this.downloader.FileLength, Strings.MessagePleaseWaitWhileDownloading, string.Empty);
      }
      else
      {
        if (this.cancelHandled)
          return;
        this.cancelHandled = true;
        App.MainViewModel.WorkingViewModel.Hide();
        this.downloader.Cancel();
        Threading.Invoke(() => MessageBoxManager.ShowInfo(Strings.MessageLocalDBUpdateCancelled), System.Windows.Threading.DispatcherPriority.Input);
      }
    }

    /// <summary>
    /// Each call builds a new instance, so each run starts with its own downloader and a fresh
    /// cancelHandled.
    /// </summary>
    public static void Go()
    {
      new UpdateLocalDbMenuAction().OnSelect();
    }
  }
}
