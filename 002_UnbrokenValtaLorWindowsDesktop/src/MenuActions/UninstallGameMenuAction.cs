using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;
using Unbroken.ValtaLor.Windows.Monitoring.Uninstalls;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>Uninstalls an installed store game through its store client, and follows the uninstall.</summary>
    public static class UninstallGameMenuAction
    {
        public static bool IsUninstallable(Game game)
        {
            return game != null && game.Installed == true && StoreInstallLinks.GetUninstallLink(game.ApplicationPath, game.GogAppId) != null;
        }

        /// <summary>False, with the reason, while an install or uninstall of the game is still being followed.</summary>
        public static bool CanUninstall(Game game, out string reason)
        {
            reason = null;
            if (InstallMonitor.IsMonitoring(game) || UninstallMonitor.IsMonitoring(game))
            {
                reason = Strings.LabelWorking;
                return false;
            }

            return IsUninstallable(game);
        }

        public static void Uninstall(Game game)
        {
            if (!CanUninstall(game, out _))
                return;

            Root.OpenWebLink(StoreInstallLinks.GetUninstallLink(game.ApplicationPath, game.GogAppId));
            new UninstallMonitor(game).Start();
        }
    }
}
