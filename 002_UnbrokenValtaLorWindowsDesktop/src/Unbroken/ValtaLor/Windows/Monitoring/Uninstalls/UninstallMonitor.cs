using System;
using System.Collections.Concurrent;
using System.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Monitoring.Installs;

namespace Unbroken.ValtaLor.Windows.Monitoring.Uninstalls
{
    /// <summary>
    /// Follows a game whose uninstaller was started: checks every few seconds whether the game's application is gone,
    /// marks the game not installed when it is, and raises <see cref="MonitorFinished"/> when the uninstall ended or the wait ran out.
    /// </summary>
    public class UninstallMonitor
    {
        private static readonly ConcurrentDictionary<string, UninstallMonitor> m_Running = new ConcurrentDictionary<string, UninstallMonitor>();

        /// <summary>Raised (on a background thread) when a monitor stops.</summary>
        public static event Action<UninstallMonitor> MonitorFinished;

        private readonly TimeSpan m_Timeout;

        public UninstallMonitor(Game game, TimeSpan? timeout = null)
        {
            AffectedGame = game ?? throw new ArgumentNullException(nameof(game));
            m_Timeout = timeout ?? TimeSpan.FromHours(1);
        }

        public Game AffectedGame { get; }

        /// <summary>Whether the game was found uninstalled when the monitor stopped.</summary>
        public bool Success { get; private set; }

        public static bool IsMonitoring(Game game) => game != null && m_Running.ContainsKey(game.Id);

        /// <summary>Starts following the game in the background; returns false when it is followed already.</summary>
        public bool Start()
        {
            if (!m_Running.TryAdd(AffectedGame.Id, this))
                return false;
            Threading.QueueLongRunning(Watch);
            return true;
        }

        private void Watch()
        {
            var end = DateTime.Now + m_Timeout;
            try
            {
                while (DateTime.Now < end && InstallMonitor.IsInstalled(AffectedGame))
                    Thread.Sleep(3000);
                Success = !InstallMonitor.IsInstalled(AffectedGame);
                if (Success && AffectedGame.Installed != false)
                {
                    AffectedGame.Installed = false;
                    Root.DataManager?.Save(false);
                }
            }
            finally
            {
                m_Running.TryRemove(AffectedGame.Id, out _);
                MonitorFinished?.Invoke(this);
            }
        }
    }
}
