using System;
using System.Collections.Concurrent;
using System.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Integrations.Uplay;

namespace Unbroken.ValtaLor.Windows.Monitoring
{
    /// <summary>
    /// Follows a game whose installer or uninstaller was started: checks every few seconds whether the game now is in the
    /// wanted installed state, records that state in the game (or in the store version of it that was installed or uninstalled) when it is, and raises <see cref="MonitorFinished"/> when it is
    /// or the wait ran out. Each kind of monitor keeps its own list of followed games.
    /// </summary>
    public abstract class GameMonitorBase<TMonitor> where TMonitor : GameMonitorBase<TMonitor>
    {
        private static readonly ConcurrentDictionary<string, TMonitor> m_Running = new ConcurrentDictionary<string, TMonitor>();

        /// <summary>Raised (on a background thread) when a monitor stops.</summary>
        public static event Action<TMonitor> MonitorFinished;

        private readonly TimeSpan m_Timeout;
        private readonly bool m_WantInstalled;

        protected GameMonitorBase(Game game, TimeSpan timeout, bool wantInstalled, AdditionalApplicationBase app = null)
        {
            AffectedGame = game ?? throw new ArgumentNullException(nameof(game));
            AffectedApplication = app;
            m_Timeout = timeout;
            m_WantInstalled = wantInstalled;
        }

        public Game AffectedGame { get; }

        /// <summary>The additional application (a store version of the game) followed instead of the game itself, or null.</summary>
        public AdditionalApplicationBase AffectedApplication { get; }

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
            var app = AffectedApplication;
            var followed = app == null ? AffectedGame : new Game { ApplicationPath = app.ApplicationPath, GogAppId = app.GogAppId, Installed = app.Installed };
            try
            {
                while (DateTime.Now < end && IsInstalled(followed) != m_WantInstalled)
                    Thread.Sleep(3000);
                Success = IsInstalled(followed) == m_WantInstalled;
                if (Success && (app?.Installed ?? AffectedGame.Installed) != m_WantInstalled)
                {
                    if (app != null)
                        app.Installed = m_WantInstalled;
                    else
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

        /// <summary>A store game is installed when its store lists it (as the readers of installed games find it); a file when it is there.</summary>
        internal static bool IsInstalled(Game game)
        {
            if (game.HasSteamAppId(out var steamAppId))
                return Integrations.Steam.GetInstalledAppIds().ContainsKey(steamAppId);
            if (game.HasUplayGameId(out var uplayId))
                return Uplay.GetInstalledIds().ContainsKey(uplayId);
            if (game.HasEpicGamesId(out var epicId))
                return Epic.GetInstalledGameIds().Contains(epicId);
            if (!string.IsNullOrWhiteSpace(game.GogAppId))
                return Gog.IsGameInstalled(game);
            var path = game.ApplicationPath;
            if (string.IsNullOrWhiteSpace(path) || path.IndexOf("://", StringComparison.Ordinal) >= 0)
                return game.Installed == true;
            var full = FileHelper.GetFullPath(path);
            return System.IO.File.Exists(full) || System.IO.Directory.Exists(full);
        }
    }
}
