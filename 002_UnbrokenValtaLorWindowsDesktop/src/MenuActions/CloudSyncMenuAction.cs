/*
 * Starts a cloud sync by showing the sync form when the stored token validates; with an invalid
 * token it opens the connect dialog instead.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class CloudSyncMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				// The bare catch turns any failure, from token validation or from either dialog,
				// into the single could-not-connect error.
				try
				{
					if (GamesDatabase.ValidateToken(Root.DataManager.Settings.CloudAuthenticationToken))
					{
						using (var form = new SyncForm())
						{
							form.ShowDialog();
						}
					}
					else
					{
						new WindowManager().ShowDialog(new CloudConnectViewModel());
					}
				}
				catch
				{
					MessageBoxManager.ShowError(Strings.ErrorCouldNotConnectToValtaLorGamesDatabase);
				}
			}
		}

		public static void Go()
		{
			new CloudSyncMenuAction().OnSelect();
		}
	}
}
