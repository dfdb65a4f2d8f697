using System;
using System.Collections.Concurrent;
using System.Threading;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Monitoring
{
    /// <summary>
    /// Follows a game whose installer or uninstaller was started: checks every few seconds whether the game now is in the
    /// wanted installed state, records that state in the game when it is, and raises <see cref="MonitorFinished"/> when it is
    /// or the wait ran out. Each kind of monitor keeps its own list of followed games.
    /// </summary>
    public abstract class GameMonitorBase<TMonitor> where TMonitor : GameMonitorBase<TMonitor>
    {
        private static readonly ConcurrentDictionary<string, TMonitor> m_Running = new ConcurrentDictionary<string, TMonitor>();

        /// <summary>Raised (on a background thread) when a monitor stops.</summary>
        public static event Action<TMonitor> MonitorFinished;

        private readonly TimeSpan m_Timeout;
        private readonly bool m_WantInstalled;

        protected GameMonitorBase(Game game, TimeSpan timeout, bool wantInstalled)
        {
            AffectedGame = game ?? throw new ArgumentNullException(nameof(game));
            m_Timeout = timeout;
            m_WantInstalled = wantInstalled;
        }

        public Game AffectedGame { get; }

        /// <summary>Whether the game was found in the wanted state when the monitor stopped.</summary>
        public bool Success { get; private set; }

        public static bool IsMonitoring(Game game) => game != null && m_Running.ContainsKey(game.Id);

        /// <summary>Starts following the game in the background; returns false when it is followed already.</summary>
        public bool Start()
        {
            if (!m_Running.TryAdd(AffectedGame.Id, (TMonitor)this))
                return false;
            Threading.QueueLongRunning(Watch);
            return true;
        }

        private void Watch()
        {
            var end = DateTime.Now + m_Timeout;
            try
            {
                while (DateTime.Now < end && IsInstalled(AffectedGame) != m_WantInstalled)
                    Thread.Sleep(3000);
                Success = IsInstalled(AffectedGame) == m_WantInstalled;
                if (Success && AffectedGame.Installed != m_WantInstalled)
                {
                    AffectedGame.Installed = m_WantInstalled;
                    Root.DataManager?.Save(false);
                }
            }
            finally
            {
                m_Running.TryRemove(AffectedGame.Id, out _);
                MonitorFinished?.Invoke((TMonitor)this);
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
