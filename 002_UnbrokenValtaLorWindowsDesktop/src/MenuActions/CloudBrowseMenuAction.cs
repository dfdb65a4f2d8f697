/*
 * Opens the user's cloud library collection in the browser, building the link from the stored
 * cloud authentication token while a wait cursor is shown.
 */
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class CloudBrowseMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				Root.OpenWebLink($"https://gamesdb.example/library/collection/{Root.DataManager.Settings.CloudAuthenticationToken}");
			}
		}

		public static void Go()
		{
			new CloudBrowseMenuAction().OnSelect();
		}
	}
}
