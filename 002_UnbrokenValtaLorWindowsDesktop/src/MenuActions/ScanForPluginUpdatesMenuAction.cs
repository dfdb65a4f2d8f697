/*
 * Checks in the background for installed plugins that have updates and sends one notification if
 * any exist.
 */
using System;
using System.Linq;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows.Desktop.Notifications;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ScanForPluginUpdatesMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			Go();
		}

		public static void Go()
		{
			Threading.Queue((Action)(() =>
			{
				try
				{
					// Only plugins whose family is exactly "Windows" count, and a null plugin list
					// gives 0. Errors go to Root.Logging and are not shown to the user.
					var num = Plugin.GetAllPlugins()?.Where(p => p.OperatingSystemFamily == "Windows" && p.HasUpdates).Count() ?? 0;
					if (num > 0)
					{
						NotificationCenter.SendPluginUpdateFoundNotification();
					}
				}
				catch (Exception ex)
				{
					Root.Logging?.PublishIgnoredException(ex);
				}
			}));
		}
	}
}
