using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;

namespace Unbroken.ValtaLor.Windows.Desktop;

/// <summary>Installs a store game that is not installed through its store's program, then follows it until the install ends.</summary>
public static class InstallGameMenuAction
{
	public static void Install(Game game)
	{
		var link = game == null ? null : StoreInstallLinks.GetInstallLink(game.ApplicationPath, game.GogAppId);
		if (link == null)
		{
			MessageBoxManager.ShowError(Strings.ErrorNoStoreInstallLink);
			return;
		}

		if (InstallMonitor.IsMonitoring(game) || UninstallMonitor.IsMonitoring(game))
		{
			MessageBoxManager.ShowError(Strings.ErrorInstallOrUninstallRunning);
			return;
		}

		Root.OpenWebLink(link);
		new InstallMonitor(game).Start();
	}
}
