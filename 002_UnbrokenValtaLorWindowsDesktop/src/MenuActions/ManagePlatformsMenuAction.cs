/*
 * Shows the platform management dialog through Caliburn.Micro. The modal call is handed to
 * Threading.PriorityQueue and then to Threading.Invoke at Input priority, and a forced sidebar
 * rebuild follows it.
 */
using Caliburn.Micro;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ManagePlatformsMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				var vm = new ManagePlatformsViewModel();
				var windowManager = new WindowManager();
				Threading.PriorityQueue(() => Threading.Invoke(() =>
				{
					windowManager.ShowDialog(vm);
					// This runs only after the modal dialog returns. The null-conditionals skip
					// the rebuild when there is no main view model or sidebar.
					App.MainViewModel?.SideBarViewModel?.Repopulate(listView: true, force: true);
				}, DispatcherPriority.Input));

			}
		}

		public static void Go()
		{
			new ManagePlatformsMenuAction().OnSelect();
		}
	}
}
