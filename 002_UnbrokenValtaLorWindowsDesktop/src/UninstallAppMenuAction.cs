using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;

namespace Unbroken.ValtaLor.Windows.Desktop;

/// <summary>
/// Uninstalls an installed version of a game (an additional application that is a store game) through its store's
/// program, then follows the game until the uninstall ends.
/// </summary>
public static class UninstallAppMenuAction
{
	/// <summary>Whether the version is an installed store game that its store can uninstall from here.</summary>
	public static bool IsUninstallable(AdditionalApplication app) =>
		app != null && app.Installed && StoreInstallLinks.GetUninstallLink(app.ApplicationPath) != null;

	/// <summary>Whether the uninstall can start now; else the reason.</summary>
	public static bool CanUninstall(AdditionalApplication app, out string reason)
	{
		reason = null;
		if (!IsUninstallable(app))
		{
			reason = Strings.ErrorNoStoreInstallLink;
			return false;
		}

		var game = app.GetFromGame();
		if (game != null && (InstallMonitor.IsMonitoring(game) || UninstallMonitor.IsMonitoring(game)))
		{
			reason = Strings.ErrorInstallOrUninstallRunning;
			return false;
		}

		return true;
	}

	public static void Uninstall(AdditionalApplication app)
	{
		if (!CanUninstall(app, out var reason))
		{
			MessageBoxManager.ShowError(reason);
			return;
		}

		Root.OpenWebLink(StoreInstallLinks.GetUninstallLink(app.ApplicationPath));
		var game = app.GetFromGame();
		if (game != null)
		{
			new UninstallMonitor(game).Start();
		}
	}
}
