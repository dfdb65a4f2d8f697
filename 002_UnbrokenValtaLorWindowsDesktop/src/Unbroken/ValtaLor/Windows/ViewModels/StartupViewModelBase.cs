using System;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.ViewModels
{
    /// <summary>
    /// The startup screen shown while a game starts: holds what to start (the game, an additional application or an emulator
    /// with its command line) and the launch timings; StartGame (of the program) starts it, UpdateProgress reports the load.
    /// </summary>
    public abstract class StartupViewModelBase : PropertyChangedBase
    {
        protected readonly AdditionalApplication app;
        protected readonly Emulator emulator;
        protected readonly string commandLine;
        protected readonly int minimumStartupScreenDisplayTime;
        protected readonly bool aggressiveWindowHiding;
        protected readonly int loadDelay;
        protected readonly bool skipDependencyCheck;
        protected DateTime timeDisplayed;
        protected DateTime lastProgressReportedTime;
        private double m_Progress;

        protected StartupViewModelBase(Game game, AdditionalApplication app, Emulator emulator, string commandLine, int minimumStartupScreenDisplayTime, bool aggressiveWindowHiding, int loadDelay, bool skipDependencyCheck)
        {
            SelectedGame = game;
            this.app = app;
            this.emulator = emulator;
            this.commandLine = commandLine;
            this.minimumStartupScreenDisplayTime = minimumStartupScreenDisplayTime;
            this.aggressiveWindowHiding = aggressiveWindowHiding;
            this.loadDelay = loadDelay;
            this.skipDependencyCheck = skipDependencyCheck;
        }

        public Game SelectedGame { get; }

        /// <summary>Called once the game's process has started.</summary>
        public Action OnProcessLaunched { get; set; }

        /// <summary>The load progress, 0 to 1.</summary>
        public double Progress
        {
            get => m_Progress;
            private set
            {
                m_Progress = value;
                NotifyOfPropertyChange(nameof(Progress));
            }
        }

        /// <summary>Shown: starts the clock of the minimum display time and the game.</summary>
        public void Start()
        {
            timeDisplayed = DateTime.Now;
            lastProgressReportedTime = timeDisplayed;
            StartGame();
        }

        protected abstract void StartGame();

        protected void UpdateProgress(double progress)
        {
            lastProgressReportedTime = DateTime.Now;
            Progress = Math.Max(0, Math.Min(1, progress));
        }
    }
}
