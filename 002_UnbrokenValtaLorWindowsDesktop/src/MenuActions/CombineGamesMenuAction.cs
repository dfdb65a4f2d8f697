/*
 * Merges the selected games into one game. The user picks the base game in a dialog, then the
 * merge, save and sidebar refresh run through Threading.Queue while the working panel shows
 * progress. The bulk image download queue is the only running process allowed to be interrupted:
 * it is stopped before the merge and restarted afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class CombineGamesMenuAction : MenuActionBase
	{
		public CombineGamesMenuAction(IEnumerable<Game> games) : base(games)
		{
		}

		public override void OnSelect()
		{
			// Blocks only when a working process is visible and the image download queue is not
			// processing. A running image queue does not block, because it is stopped below.
			if(App.MainViewModel.WorkingVisible
				&& !BulkImageDownloader.ProcessingQueue)
			{
				MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
				return;
			}

			//Validate the selected games
            var gameList = Games.ToList();
            if (gameList.Count >= 2)
            {
                //Default the overview game to the first
                var overviewGame = gameList[0];

                var rootGameViewModel = new RootGameViewModel(gameList);
                
                var result = new WindowManager().ShowDialog(rootGameViewModel);
                // ShowDialog returns a nullable bool, so a false or null result leaves the games
                // untouched.
                if(result == true)
                {
                    // If SelectedGameId matches no game in the list, the first selected game stays
                    // the base.
                    var gameId = rootGameViewModel.SelectedGameId;

                    //Locate the selected base game
                    foreach(var game in gameList)
                    {
                        if(game.Id == gameId)
                        {
                            overviewGame = game;
                            break;
                        }
                    }

                    BulkImageDownloader.StopProcessingQueue();

                    App.MainViewModel.WorkingViewModel.Hide();
                    App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageCombiningGames, null);

                    Threading.Queue(delegate
                    {
                        using (new WaitCursor())
                        {
                            Combining.Combine(gameList, overviewGame);
                            Root.DataManager.Save(true);
                            App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                            App.MainViewModel.WorkingViewModel.Hide();

                            // Restarts the image queue that was stopped before the merge, now that
                            // the combined data is saved.
                            ImageDownloaderHelp.ProcessQueue();

                            Threading.Invoke(delegate
                            {
                               MessageBoxManager.ShowInfo(Strings.MessageGamesCombinedSuccessfully);
                            });
                        }
                    });
                }
            }
            else
            {
                MessageBoxManager.ShowError(Strings.ErrorNoGamesWereSelected);
            }
		}

		public static void Go()
		{
			new CombineGamesMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.Select(i => i.Game)).OnSelect();
		}
	}
}
