using System;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Monitoring.Uninstalls
{
    /// <summary>
    /// Follows a game whose uninstaller was started: checks every few seconds whether the game's application is gone,
    /// marks the game not installed when it is, and raises MonitorFinished when the uninstall ended or the wait ran out (one hour by default).
    /// </summary>
    public class UninstallMonitor : GameMonitorBase<UninstallMonitor>
    {
        public UninstallMonitor(Game game, TimeSpan? timeout = null, AdditionalApplicationBase app = null)
            : base(game, timeout ?? TimeSpan.FromHours(1), false, app)
        {
        }
    }
}
