/*
 * Removes games and apps whose files are missing for one platform, named at construction. The name
 * is resolved through GetPlatform.
 */
using System.Globalization;
using Unbroken.ValtaLor.Windows.Desktop.Processes;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ScanForRemovedRomsForPlatformMenuAction : MenuActionBase
	{
		private readonly string _platform;

		public ScanForRemovedRomsForPlatformMenuAction(string platform)
		{
			_platform = platform;
		}

		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				// GetPlatform returning null is the only failure case handled here: it shows an
				// error with the name and runs no scan.
				var platform = Root.DataManager.GetPlatform(_platform);
				if (platform != null)
				{
					Scanning.RemoveMissingGamesAndApps(platform);
				}
				else
				{
					MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorPlatformDoesNotExist, _platform));
				}
			}
		}
	}
}
