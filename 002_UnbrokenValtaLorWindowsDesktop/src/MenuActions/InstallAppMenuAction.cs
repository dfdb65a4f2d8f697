using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>Installs a store version of a game (an additional application not installed) through its store client.</summary>
    public static class InstallAppMenuAction
    {
        public static bool IsInstallable(AdditionalApplication app)
        {
            return app != null && app.Installed != true && StoreInstallLinks.GetInstallLink(app.ApplicationPath, app.GogAppId) != null;
        }

        /// <summary>False, with the reason, while an install or uninstall of the app's game is still being followed.</summary>
        public static bool CanInstall(AdditionalApplication app, out string reason)
        {
            reason = null;
            var game = GetGame(app);
            if (game != null && (InstallMonitor.IsMonitoring(game) || UninstallMonitor.IsMonitoring(game)))
            {
                reason = Strings.LabelWorking;
                return false;
            }

            return IsInstallable(app);
        }

        public static void Install(AdditionalApplication app)
        {
            if (!CanInstall(app, out _))
                return;

            Root.OpenWebLink(StoreInstallLinks.GetInstallLink(app.ApplicationPath, app.GogAppId));
            var game = GetGame(app);
            if (game != null)
                new InstallMonitor(game, null, app).Start();
        }

        internal static Game GetGame(AdditionalApplication app)
        {
            return app?.GameId != null && Root.DataManager != null && Root.DataManager.Games.TryGetValue(app.GameId, out var game) ? game as Game : null;
        }
    }
}
