/*
 * Toggles showing game icons on hover, then repopulates the sidebar. The flag is flipped before
 * the repopulate call, so the sidebar reflects the new value.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShowGameIconsOnHoverMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				App.MainViewModel.ShowGameIconsOnHover = !App.MainViewModel.ShowGameIconsOnHover;
				App.MainViewModel.SideBarViewModel.Repopulate();
			}
		}

		public static void Go()
		{
			new ShowGameIconsOnHoverMenuAction().OnSelect();
		}
	}
}
