using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;

namespace Unbroken.ValtaLor.Windows.Desktop;

/// <summary>Uninstalls an installed store game through its store's program, then follows it until the uninstall ends.</summary>
public static class UninstallGameMenuAction
{
	/// <summary>Whether the game is an installed store game that its store can uninstall from here.</summary>
	public static bool IsUninstallable(Game game) =>
		game != null && game.Installed && StoreInstallLinks.GetUninstallLink(game.ApplicationPath) != null;

	/// <summary>Whether the uninstall can start now; else the reason.</summary>
	public static bool CanUninstall(Game game, out string reason)
	{
		reason = null;
		if (!IsUninstallable(game))
		{
			reason = Strings.ErrorNoStoreInstallLink;
			return false;
		}

		if (InstallMonitor.IsMonitoring(game) || UninstallMonitor.IsMonitoring(game))
		{
			reason = Strings.ErrorInstallOrUninstallRunning;
			return false;
		}

		return true;
	}

	public static void Uninstall(Game game)
	{
		if (!CanUninstall(game, out var reason))
		{
			MessageBoxManager.ShowError(reason);
			return;
		}

		Root.OpenWebLink(StoreInstallLinks.GetUninstallLink(game.ApplicationPath));
		new UninstallMonitor(game).Start();
	}
}
