/*
 * Shows the storefront management dialog. The wait cursor is set directly through
 * Mouse.OverrideCursor at Input priority rather than through a WaitCursor scope. Both the view
 * model creation and the modal ShowDialog call run inside the work handed to
 * Threading.PriorityQueue.
 */
using Caliburn.Micro;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ManageStorefrontsMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			Threading.Invoke(() => Mouse.OverrideCursor = Cursors.Wait, DispatcherPriority.Input);
			Threading.PriorityQueue(() =>
			{
				var vm = new ManageStorefrontsViewModel();
				var windowManager = new WindowManager();
				Threading.Invoke(() => windowManager.ShowDialog(vm), DispatcherPriority.Input);
			});
		}

		public static void Go()
		{
			new ManageStorefrontsMenuAction().OnSelect();
		}
	}
}
