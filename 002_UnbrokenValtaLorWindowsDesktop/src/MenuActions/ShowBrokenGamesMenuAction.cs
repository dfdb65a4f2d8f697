/*
 * Toggles whether broken games are shown by flipping MainViewModel.ShowBrokenGames under a wait
 * cursor. Selecting it twice restores the original state.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShowBrokenGamesMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				App.MainViewModel.ShowBrokenGames = !App.MainViewModel.ShowBrokenGames;
			}
		}

		public static void Go()
		{
			new ShowBrokenGamesMenuAction().OnSelect();
		}
	}
}
