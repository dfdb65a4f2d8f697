using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// Starts games: through their emulator (its command line, the platform's command line, the game's own), through DOSBox or
    /// ScummVM, or the game's own application; runs the additional applications set to run before and after; keeps the started
    /// process in GameBase.LaunchingProcess. Each call answers null when the game started, else the error to show.
    /// </summary>
    public static class GameLaunching
    {
        public static string Play(this Game game, bool showCommands, bool exitDosBox, bool pauseBeforeCommands, bool pauseBeforeExit, DataManagerBase dataManager,
            Action<double> updateProgress = null, DateTime? showStartupUntil = null, Func<bool> isAborted = null, int loadDelay = 0,
            bool ignoreEmulatorStdWindow = false, bool skipDependencyCheck = false)
        {
            var path = FileHelper.GetFullPath(game.ApplicationPath);
            if (!game.UseDosBox && !game.UseScummVm && !string.IsNullOrEmpty(game.EmulatorId) && game.EmulatorId != Guid.Empty.ToString())
                return game.PlayEmulator(dataManager, updateProgress, path, game.EmulatorId, null, null, showStartupUntil, isAborted, loadDelay, ignoreEmulatorStdWindow, skipDependencyCheck);

            ProcessStartInfo startInfo;
            if (game.UseDosBox)
                startInfo = GetDosBoxStartInfo(game, path, exitDosBox);
            else if (game.UseScummVm)
                startInfo = GetScummVmStartInfo(game);
            else if (string.IsNullOrWhiteSpace(game.ApplicationPath))
                return Strings.ErrorPleaseEditGameAndChooseApplication;
            else
                startInfo = ClientLaunching.GetStartInfo(game) ?? GetApplicationStartInfo(game.ApplicationPath, game.CommandLine);
            return Start(game, null, startInfo, isAborted);
        }

        public static string PlayEmulator(this Game game, DataManagerBase dataManager, Action<double> updateProgress, string romPath, string emulatorId,
            string platformName, string commandLine, DateTime? showStartupUntil = null, Func<bool> isAborted = null, int loadDelay = 0,
            bool ignoreEmulatorStdWindow = false, bool skipDependencyCheck = false)
        {
            if (!Root.DataManager.Emulators.TryGetValue(emulatorId, out Emulator emulator))
                return Strings.ErrorEmulatorNoLongerExists;
            var emulatorPath = FileHelper.GetFullPath(emulator.ApplicationPath);
            if (string.IsNullOrWhiteSpace(emulatorPath) || !File.Exists(emulatorPath))
                return Strings.ErrorEmulatorPathFileNotFound;

            var arguments = commandLine ?? GetEmulatorCommandLine(game, emulator, platformName ?? game.Platform, romPath);
            var startInfo = new ProcessStartInfo(emulatorPath, arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(emulatorPath)
            };
            return Start(game, null, startInfo, isAborted);
        }

        public static string Launch(this AdditionalApplicationBase app, bool showCommands, bool exitDosBox, bool pauseBeforeCommands, bool pauseBeforeExit, Game game,
            bool runAutoApps = true, Action<double> updateProgress = null, DateTime? showStartupUntil = null, Func<bool> isAborted = null, int loadDelay = 0,
            bool skipDependencyCheck = false)
        {
            var path = FileHelper.GetFullPath(app.ApplicationPath);
            if (app.UseEmulator && !string.IsNullOrEmpty(app.EmulatorId ?? game?.EmulatorId))
                return game.PlayEmulator(Root.DataManager, updateProgress, path, app.EmulatorId ?? game.EmulatorId, null, null, showStartupUntil, isAborted, loadDelay, false, skipDependencyCheck);
            if (string.IsNullOrWhiteSpace(app.ApplicationPath))
                return Strings.ErrorPleaseEditGameAndChooseApplication;
            var startInfo = app.UseDosBox ? GetDosBoxStartInfo(game, path, exitDosBox) : GetApplicationStartInfo(app.ApplicationPath, app.CommandLine);
            return runAutoApps ? Start(game, app, startInfo, isAborted) : StartProcess(startInfo, out _);
        }

        /// <summary>The emulator's arguments: its own command line, then the platform's, then the game's, then the quoted ROM path.</summary>
        public static string GetEmulatorCommandLine(Game game, Emulator emulator, string platformName, string romPath)
        {
            var platformCommandLine = emulator.Platforms?.FirstOrDefault(p => string.Equals(p.Platform, platformName, StringComparison.OrdinalIgnoreCase))?.CommandLine;
            var parts = new[] { emulator.CommandLine, platformCommandLine, game?.CommandLine, string.IsNullOrEmpty(romPath) ? null : "\"" + romPath + "\"" };
            return string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        private static ProcessStartInfo GetApplicationStartInfo(string applicationPath, string commandLine)
        {
            var path = applicationPath.Trim();
            if (path.Contains("://"))
                return new ProcessStartInfo(path) { UseShellExecute = true };
            var fullPath = FileHelper.GetFullPath(path);
            return new ProcessStartInfo(fullPath, commandLine ?? string.Empty)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(fullPath)
            };
        }

        private static ProcessStartInfo GetDosBoxStartInfo(Game game, string programPath, bool exitDosBox)
        {
            var dosBoxPath = !string.IsNullOrWhiteSpace(game?.CustomDosBoxVersionPath)
                ? FileHelper.GetFullPath(game.CustomDosBoxVersionPath)
                : Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox", "DOSBox.exe");
            var confPath = !string.IsNullOrWhiteSpace(game?.DosBoxConfigurationPath)
                ? FileHelper.GetFullPath(game.DosBoxConfigurationPath)
                : Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox", "dosbox.conf");
            var arguments = string.Format(CultureInfo.InvariantCulture, "-conf \"{0}\" -noconsole", confPath);
            if (!string.IsNullOrWhiteSpace(programPath))
                arguments = "\"" + programPath + "\" " + arguments + (exitDosBox ? " -exit" : string.Empty);
            return new ProcessStartInfo(dosBoxPath, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(dosBoxPath) };
        }

        private static ProcessStartInfo GetScummVmStartInfo(Game game)
        {
            var scummVmPath = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "ScummVM", "scummvm.exe");
            var arguments = string.Format(CultureInfo.InvariantCulture, "--path=\"{0}\" --auto-detect", FileHelper.GetFullPath(game.ScummVmGameDataFolderPath));
            return new ProcessStartInfo(scummVmPath, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(scummVmPath) };
        }

        private static string Start(Game game, AdditionalApplicationBase startedApp, ProcessStartInfo startInfo, Func<bool> isAborted)
        {
            var apps = game?.AdditionalApplications?.Where(a => a != startedApp).OrderBy(a => a.Priority).ToList();
            foreach (var before in apps?.Where(a => a.AutoRunBefore) ?? Enumerable.Empty<AdditionalApplicationBase>())
                RunAutoApp(game, before);

            var error = StartProcess(startInfo, out var process);
            if (error != null)
                return error;
            GameBase.LaunchingProcess = process;

            var after = apps?.Where(a => a.AutoRunAfter).ToList();
            if (process != null && after?.Count > 0)
            {
                process.EnableRaisingEvents = true;
                process.Exited += (s, e) => after.ForEach(a => RunAutoApp(game, a));
            }
            return null;
        }

        private static void RunAutoApp(Game game, AdditionalApplicationBase app)
        {
            var startInfo = app.UseEmulator || app.UseDosBox || string.IsNullOrWhiteSpace(app.ApplicationPath) ? null : GetApplicationStartInfo(app.ApplicationPath, app.CommandLine);
            if (startInfo == null)
            {
                app.Launch(false, true, false, false, game, false);
                return;
            }
            if (StartProcess(startInfo, out var process) == null && app.WaitForExit)
                process?.WaitForExit();
        }

        private static string StartProcess(ProcessStartInfo startInfo, out Process process)
        {
            try
            {
                process = Process.Start(startInfo);
                return null;
            }
            catch (Exception ex)
            {
                process = null;
                return string.Format(CultureInfo.CurrentCulture, Strings.ErrorEmulatorCouldNotBeStarted, ex.Message);
            }
        }
    }
}
