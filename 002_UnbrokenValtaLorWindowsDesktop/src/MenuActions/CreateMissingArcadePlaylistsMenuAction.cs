/*
 * Adds missing arcade playlists for one platform after a series of prompts. OnSelect refuses to
 * start while the working overlay is showing for something other than the image download queue. It
 * then asks whether to continue and whether to include player and genre playlists, pauses the
 * image download queue and runs the creation through Threading.Queue. Publisher playlists are
 * always attempted, and the counts returned by each LocalDbWindows call are summed. The total
 * decides between a no-change message and saving the data, repopulating the sidebar and reporting
 * the number; either way the overlay is hidden and the image queue is resumed.
 */
using System.Globalization;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class CreateMissingArcadePlaylistsMenuAction : MenuActionBase
    {
        private readonly string _platformName;

        public CreateMissingArcadePlaylistsMenuAction(string platformName)
        {
            _platformName = platformName;
        }

        public override void OnSelect()
        {
            // A null, empty or whitespace platform name makes the action do nothing.
            if (!string.IsNullOrWhiteSpace(_platformName))
            {
                using (new WaitCursor())
                {
                    // If the overlay is visible while the downloader is idle, another process is
                    // using it, so the action stops here.
                    if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                    {
                        MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                        return;
                    }

                    if (MessageBoxManager.PromptYesNo(Strings.MessageCreatePlaylistsNew, MessageBoxResult.No) == MessageBoxResult.No)
                        return;

                    // Both extra playlist kinds default to Yes, unlike the opening prompt, which
                    // defaults to No.
                    var createPlayerPlaylists = MessageBoxManager.PromptYesNo(Strings.MessageCreatePlayerPlaylists, MessageBoxResult.Yes) == MessageBoxResult.Yes;
                    var createGenrePlaylists = MessageBoxManager.PromptYesNo(Strings.MessageCreateGenrePlaylists, MessageBoxResult.Yes) == MessageBoxResult.Yes;

                    // Stopping the downloader frees the overlay, which is then hidden and shown
                    // again with the playlist message in place of any download progress.
                    BulkImageDownloader.StopProcessingQueue();

                    App.MainViewModel.WorkingViewModel.Hide();
                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageCreatingPlaylists);
                    
                    Threading.Queue(() =>
                    {
                        // The variable keeps its name, but it sums the counts returned by the
                        // create calls, e.g. 3 publisher plus 2 genre gives 5.
                        var removedMissingPlaylistCount = LocalDbWindows.CreateMissingMameArcadePublisherPlatformPlaylists(_platformName);
                        if (createPlayerPlaylists)
                            removedMissingPlaylistCount += LocalDbWindows.CreateMissingMameArcadePlayerPlaylists(_platformName);
                        if (createGenrePlaylists)
                            removedMissingPlaylistCount += LocalDbWindows.CreateMissingMameArcadeGenrePlaylists(_platformName);

                        // With nothing created there is nothing to save or repopulate; only the
                        // overlay and the image queue are handled.
                        if (removedMissingPlaylistCount == 0)
                        {
                            App.MainViewModel.WorkingViewModel.Hide();

                            ImageDownloaderHelp.ProcessQueue();
                            Threading.Invoke(() => MessageBoxManager.ShowInfo(Strings.MessageNoMissingPlaylistsFoundToAdd), System.Windows.Threading.DispatcherPriority.Input);
                        }
                        else
                        {
                            Root.DataManager.Save(true);
                            App.MainViewModel.SideBarViewModel.Repopulate();

                            App.MainViewModel.WorkingViewModel.Hide();

                            ImageDownloaderHelp.ProcessQueue();
                            Threading.Invoke(() => MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessagePlaylistsFoundToAdd, removedMissingPlaylistCount)), System.Windows.Threading.DispatcherPriority.Input);
                        }
                    });
                }
            }
        }

        public static void Go(string platformName)
        {
            new CreateMissingArcadePlaylistsMenuAction(platformName).OnSelect();
        }
    }
}
