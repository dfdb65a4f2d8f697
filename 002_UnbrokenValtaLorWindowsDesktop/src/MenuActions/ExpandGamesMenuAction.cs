/*
 * Expands the selected games after a yes/no confirmation and runs the work in a queued delegate
 * while an indeterminate busy indicator shows. The bulk image download queue is stopped before
 * expansion. After the data is saved and the sidebar repopulated, ImageDownloaderHelp.ProcessQueue
 * is called. A summary with the selected game count and the count returned by Combining.Expand is
 * shown through Invoke at the end.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ExpandGamesMenuAction : MenuActionBase
    {
        public ExpandGamesMenuAction(IEnumerable<Game> games)
            : base(games)
        {
        }

        public override void OnSelect()
        {
            // Proceeds when no busy indicator is visible, or when the image downloader queue is
            // processing, because that work is stopped below. Any other busy state shows an error.
            if ((App.MainViewModel.WorkingVisible == false) ||
                (BulkImageDownloader.ProcessingQueue == true))
            {
                // The selection is copied into an array so the closure and the final message use a
                // fixed set and count.
                var games = this.Games.ToArray();
                if (games.Length > 0)
                {
                    // Check to see if they want to continue.

                    var result = MessageBoxManager.PromptYesNo(Properties.Strings.MessageExpandSelectedGames, MessageBoxResult.No);
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }

                    // Stop the queue of the being processed.

                    BulkImageDownloader.StopProcessingQueue();

                    // Show our 'Busy' dialog.

                    App.MainViewModel.WorkingViewModel.Hide();
                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Properties.Strings.MessageExpandingGames);

                    Threading.Queue(delegate
                    {
                        using (new WaitCursor())
                        {
                            int itemCount = Combining.Expand(games);

                            // Save(true) runs after Expand and before the sidebar is repopulated
                            // and the indicator hidden.
                            Root.DataManager.Save(true);

                            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                            App.MainViewModel.WorkingViewModel.Hide();

                            ImageDownloaderHelp.ProcessQueue();

                            // Cause the user's screen to be updated.

                            Threading.Invoke(
                                delegate
                                {
                                    // For example, expanding 2 selected games into 7 items formats
                                    // the message with 2 and 7.
                                    MessageBoxManager.ShowInfo(
                                        string.Format(
                                            CultureInfo.CurrentCulture,
                                            Properties.Strings.MessageGamesExpandedSuccessfully,
                                            games.Length, itemCount));
                                });
                        }
                    });
                }
                else
                {
                    MessageBoxManager.ShowError(Properties.Strings.ErrorNoGamesWereSelected);
                }
            }
            else
            {
                MessageBoxManager.ShowError(Properties.Strings.ErrorExistingProcessRunning);
            }
        }

        public static void Go()
        {
            new ExpandGamesMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.Select(i => i.Game)).OnSelect();
        }
    }
}
