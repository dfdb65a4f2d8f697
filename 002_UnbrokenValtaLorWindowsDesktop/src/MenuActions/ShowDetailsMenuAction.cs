/*
 * Turns the game details view on and refreshes it. It sets ShowGameDetails to true rather than
 * toggling it. Go builds the action from the first selected item, which may be null.
 */
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShowDetailsMenuAction : MenuActionBase
	{
		public ShowDetailsMenuAction(Game game) : base(game)
		{
		}

		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				App.MainViewModel.ShowGameDetails = true;
				App.MainViewModel.ContentViewModel.RefreshGameDetails();
			}
		}

		public static void Go()
		{
			new ShowDetailsMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.FirstOrDefault()?.Game).OnSelect();
		}
	}
}
