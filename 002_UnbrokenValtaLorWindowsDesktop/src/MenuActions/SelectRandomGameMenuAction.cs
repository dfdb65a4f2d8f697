/*
 * Selects a random item from the current content list.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class SelectRandomGameMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			// The early return matters: Random.Next(0) returns 0, and Items[0] would then be out
			// of range.
			if (App.MainViewModel.ContentViewModel.Items.Count == 0)
			{
				return;
			}

			using (new WaitCursor())
			{
				var index = Root.Random.Next(App.MainViewModel.ContentViewModel.Items.Count);
				App.MainViewModel.ContentViewModel.SelectItem(App.MainViewModel.ContentViewModel.Items[index]);
			}
		}

		public static void Go()
		{
			new SelectRandomGameMenuAction().OnSelect();
		}
	}
}
