using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>Installs a store game that is not installed: opens its store client's install link and follows the install.</summary>
    public static class InstallGameMenuAction
    {
        public static void Install(Game game)
        {
            var link = game == null ? null : StoreInstallLinks.GetInstallLink(game.ApplicationPath, game.GogAppId);
            if (link == null || InstallMonitor.IsMonitoring(game))
                return;

            Root.OpenWebLink(link);
            new InstallMonitor(game).Start();
        }
    }
}
