/*
 * Asks for confirmation, then clears the cloud token, turns off game cloud sync and drops the last
 * sync time. It then saves the settings, reports an empty account to telemetry and confirms
 * success.
 */
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class CloudDisconnectMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				// Only an explicit No returns early; any other result goes on to disconnect.
				if (MessageBoxManager.PromptYesNo(Strings.MessageDisconnectAreYouSure, MessageBoxResult.No) == MessageBoxResult.No)
				{
					return;
				}

				Root.DataManager.Settings.CloudAuthenticationToken = string.Empty;
				Root.DataManager.Settings.EnableGameCloudSync = false;
				Root.DataManager.Settings.LastCloudSync = null;

				Root.DataManager.Save(false);

				Unbroken.Telemetry.AccountChanged(string.Empty);

				MessageBoxManager.ShowInfo(Strings.MessageSuccessfullyDisconnected);
			}
		}

		public static void Go()
		{
			new CloudDisconnectMenuAction().OnSelect();
		}
	}
}
