/*
 * Toggles text on all games through ControlsViewModel.TextEnabled when a controls view model
 * exists. Otherwise it flips the ShowTextOnAllGames setting directly. Its static entry point is
 * named Select.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShowTextOnAllGamesMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				var controlsViewModel = App.MainViewModel?.ControlsViewModel;
				if (controlsViewModel == null)
				{
					Root.DataManager.Settings.ShowTextOnAllGames = !Root.DataManager.Settings.ShowTextOnAllGames;
				}
				else
				{
					controlsViewModel.TextEnabled = !controlsViewModel.TextEnabled;
				}
			}
		}

		public static void Select()
		{
			new ShowTextOnAllGamesMenuAction().OnSelect();
		}
	}
}
