/*
 * Toggles MainViewModel.ShowVersions and then repopulates the sidebar, under a wait cursor, so the
 * sidebar reflects the new value.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShowVersionsMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				App.MainViewModel.ShowVersions = !App.MainViewModel.ShowVersions;
				App.MainViewModel.SideBarViewModel.Repopulate();
			}
		}

		public static void Go()
		{
			new ShowVersionsMenuAction().OnSelect();
		}
	}
}
