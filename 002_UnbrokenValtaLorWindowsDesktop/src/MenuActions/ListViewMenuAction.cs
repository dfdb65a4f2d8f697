/*
 * Switches the main view into list mode and rebuilds the sidebar for it, doing nothing when list
 * mode is already on.
 */
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ListViewMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			// This check makes repeated selections no-ops.
			if (!App.MainViewModel.ListView)
			{
				using (new WaitCursor())
				{
					App.MainViewModel.ListView = true;
					App.MainViewModel.SideBarViewModel.Repopulate(listView: true, force: false);
				}
			}
		}

		public static void Go()
		{
			new ListViewMenuAction().OnSelect();
		}
	}
}
