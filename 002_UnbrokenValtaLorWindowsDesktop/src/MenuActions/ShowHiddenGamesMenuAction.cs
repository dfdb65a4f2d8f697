/*
 * Toggles whether hidden games are shown by flipping MainViewModel.ShowHiddenGames under a wait
 * cursor.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShowHiddenGamesMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				App.MainViewModel.ShowHiddenGames = !App.MainViewModel.ShowHiddenGames;
			}
		}

		public static void Go()
		{
			new ShowHiddenGamesMenuAction().OnSelect();
		}
	}
}
