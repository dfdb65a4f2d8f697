using System;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Monitoring.Installs
{
    /// <summary>
    /// Follows a game whose installer was started: checks every few seconds whether the game's application now exists,
    /// marks the game installed when it does, and raises MonitorFinished when the install ended or the wait ran out (two hours by default).
    /// </summary>
    public class InstallMonitor : GameMonitorBase<InstallMonitor>
    {
        public InstallMonitor(Game game, TimeSpan? timeout = null, AdditionalApplicationBase app = null)
            : base(game, timeout ?? TimeSpan.FromHours(2), true, app)
        {
        }
    }
}
