/*
 * Removes games and apps whose files are missing, across all platforms, by calling
 * Scanning.RemoveMissingGamesAndApps with no platform under a wait cursor.
 */
using Unbroken.ValtaLor.Windows.Desktop.Processes;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ScanForRemovedRomsForAllPlatformsMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				Scanning.RemoveMissingGamesAndApps();
			}
		}

		public static void Go()
		{
			new ScanForRemovedRomsForAllPlatformsMenuAction().OnSelect();
		}
	}
}
