/*
 * Opens the license registration dialog modally under a wait cursor, then raises a change
 * notification for LicenseText so the main window reads it again once the dialog has closed.
 */
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class LicenseRegistrationMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				using (var form = new LicenseRegistrationForm())
					form.ShowDialog();
				App.MainViewModel.NotifyOfPropertyChange(() => App.MainViewModel.LicenseText);
			}
		}

		public static void Go()
		{
			new LicenseRegistrationMenuAction().OnSelect();
		}
	}
}
