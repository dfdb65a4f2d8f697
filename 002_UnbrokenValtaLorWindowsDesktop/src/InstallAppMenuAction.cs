using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;

namespace Unbroken.ValtaLor.Windows.Desktop;

/// <summary>
/// Installs a version of a game (an additional application that is a store game not installed yet) through its
/// store's program, then follows the game until the install ends.
/// </summary>
public static class InstallAppMenuAction
{
	/// <summary>Whether the version is a store game that is not installed (and its store can install it from here).</summary>
	public static bool IsInstallable(AdditionalApplication app) =>
		app != null && !app.Installed && StoreInstallLinks.GetInstallLink(app.ApplicationPath, app.GogAppId) != null;

	/// <summary>Whether the install can start now; else the reason.</summary>
	public static bool CanInstall(AdditionalApplication app, out string reason)
	{
		reason = null;
		if (!IsInstallable(app))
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

	public static void Install(AdditionalApplication app)
	{
		if (!CanInstall(app, out var reason))
		{
			MessageBoxManager.ShowError(reason);
			return;
		}

		Root.OpenWebLink(StoreInstallLinks.GetInstallLink(app.ApplicationPath, app.GogAppId));
		var game = app.GetFromGame();
		if (game != null)
		{
			new InstallMonitor(game).Start();
		}
	}
}
