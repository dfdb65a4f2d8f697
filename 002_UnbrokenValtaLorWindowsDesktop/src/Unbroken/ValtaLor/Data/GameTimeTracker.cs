using System;
using System.Diagnostics;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Data
{
    /// <summary>
    /// Times the game being played: from Start until its process (GameBase.LaunchingProcess) exits, less the time spent paused,
    /// and adds the seconds to the play time of the game (and of the additional application started) in the library.
    /// </summary>
    public static class GameTimeTracker
    {
        private static readonly object s_Lock = new object();
        private static Stopwatch s_Stopwatch;

        public static void Start(GameBase game, AdditionalApplicationBase app = null)
        {
            var process = GameBase.LaunchingProcess;
            var stopwatch = Stopwatch.StartNew();
            lock (s_Lock)
                s_Stopwatch = stopwatch;
            if (process == null)
                return;

            process.EnableRaisingEvents = true;
            process.Exited += (s, e) => Stop(stopwatch, game, app);
            if (process.HasExited)
                Stop(stopwatch, game, app);
        }

        public static void Pause()
        {
            lock (s_Lock)
                s_Stopwatch?.Stop();
        }

        public static void Resume()
        {
            lock (s_Lock)
                s_Stopwatch?.Start();
        }

        private static void Stop(Stopwatch stopwatch, GameBase game, AdditionalApplicationBase app)
        {
            lock (s_Lock)
            {
                if (!stopwatch.IsRunning && stopwatch.Elapsed == TimeSpan.Zero)
                    return;
                stopwatch.Stop();
                var seconds = (int)Math.Round(stopwatch.Elapsed.TotalSeconds);
                stopwatch.Reset();
                if (s_Stopwatch == stopwatch)
                    s_Stopwatch = null;

                game.PlayTime += seconds;
                if (app != null)
                    app.PlayTime += seconds;
            }
            Root.DataManager?.Save(false);
        }
    }
}
