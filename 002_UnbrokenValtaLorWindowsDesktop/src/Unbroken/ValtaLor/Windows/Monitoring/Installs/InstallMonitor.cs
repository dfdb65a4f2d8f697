using System;
using System.Collections.Concurrent;
using System.Threading;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Monitoring.Installs
{
    /// <summary>
    /// Follows a game whose installer was started: checks every few seconds whether the game's application now exists,
    /// marks the game installed when it does, and raises <see cref="MonitorFinished"/> when the install ended or the wait ran out.
    /// </summary>
    public class InstallMonitor
    {
        private static readonly ConcurrentDictionary<string, InstallMonitor> m_Running = new ConcurrentDictionary<string, InstallMonitor>();

        /// <summary>Raised (on a background thread) when a monitor stops.</summary>
        public static event Action<InstallMonitor> MonitorFinished;

        private readonly TimeSpan m_Timeout;

        public InstallMonitor(Game game, TimeSpan? timeout = null)
        {
            AffectedGame = game ?? throw new ArgumentNullException(nameof(game));
            m_Timeout = timeout ?? TimeSpan.FromHours(2);
        }

        public Game AffectedGame { get; }

        /// <summary>Whether the game was found installed when the monitor stopped.</summary>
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
                while (DateTime.Now < end && !IsInstalled(AffectedGame))
                    Thread.Sleep(3000);
                Success = IsInstalled(AffectedGame);
                if (Success && AffectedGame.Installed != true)
                {
                    AffectedGame.Installed = true;
                    Root.DataManager?.Save(false);
                }
            }
            finally
            {
                m_Running.TryRemove(AffectedGame.Id, out _);
                MonitorFinished?.Invoke(this);
            }
        }

        internal static bool IsInstalled(Game game)
        {
            var path = game.ApplicationPath;
            if (string.IsNullOrWhiteSpace(path) || path.IndexOf("://", StringComparison.Ordinal) >= 0)
                return game.Installed == true;
            var full = FileHelper.GetFullPath(path);
            return System.IO.File.Exists(full) || System.IO.Directory.Exists(full);
        }
    }
}
