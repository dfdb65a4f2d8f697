/*
 * Shows the emulator management dialog through Caliburn.Micro. The view model and window manager
 * are built inside a WaitCursor scope, and the ShowDialog call is handed to
 * Threading.PriorityQueue, which passes it to Threading.Invoke at Input dispatcher priority.
 */
using Caliburn.Micro;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ManageEmulatorsMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				var vm = new ManageEmulatorsViewModel();
				var windowManager = new WindowManager();
				Threading.PriorityQueue(() => Threading.Invoke(() => windowManager.ShowDialog(vm), DispatcherPriority.Input));
			}
		}

		public static void Go()
		{
			new ManageEmulatorsMenuAction().OnSelect();
		}
	}
}
