using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>Uninstalls an installed store version of a game (an additional application) through its store client.</summary>
    public static class UninstallAppMenuAction
    {
        public static bool IsUninstallable(AdditionalApplication app)
        {
            return app != null && app.Installed == true && StoreInstallLinks.GetUninstallLink(app.ApplicationPath, app.GogAppId) != null;
        }

        /// <summary>False, with the reason, while an install or uninstall of the app's game is still being followed.</summary>
        public static bool CanUninstall(AdditionalApplication app, out string reason)
        {
            reason = null;
            var game = InstallAppMenuAction.GetGame(app);
            if (game != null && (InstallMonitor.IsMonitoring(game) || UninstallMonitor.IsMonitoring(game)))
            {
                reason = Strings.LabelWorking;
                return false;
            }

            return IsUninstallable(app);
        }

        public static void Uninstall(AdditionalApplication app)
        {
            if (!CanUninstall(app, out _))
                return;

            Root.OpenWebLink(StoreInstallLinks.GetUninstallLink(app.ApplicationPath, app.GogAppId));
            var game = InstallAppMenuAction.GetGame(app);
            if (game != null)
                new UninstallMonitor(game, null, app).Start();
        }
    }
}
