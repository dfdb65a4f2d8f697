using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// Starts games: through their emulator (its command line, the platform's command line, the game's own), through DOSBox or
    /// ScummVM, or the game's own application; runs the additional applications set to run before and after, and the AutoHotkey
    /// script of the game's kind while it runs; raises Game.GameLaunching and Game.GameExited; keeps the started process in
    /// GameBase.LaunchingProcess. Each call answers null when the game started, else the error to show.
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
            var settings = Root.DataManager?.Settings;
            string script;
            if (game.UseDosBox)
            {
                startInfo = GetDosBoxStartInfo(game, path, showCommands, exitDosBox, pauseBeforeCommands, pauseBeforeExit);
                script = settings?.DosBoxAutoHotkeyScript;
            }
            else if (game.UseScummVm)
            {
                startInfo = GetScummVmStartInfo(game);
                script = settings?.ScummVmAutoHotkeyScript;
            }
            else
            {
                // A store game with no path (owned, not installed) can still start through its client, which installs it
                startInfo = ClientLaunching.GetStartInfo(game);
                if (startInfo == null && string.IsNullOrWhiteSpace(game.ApplicationPath))
                    return Strings.ErrorPleaseEditGameAndChooseApplication;
                startInfo = startInfo ?? GetApplicationStartInfo(game.ApplicationPath, game.CommandLine);
                script = settings?.WindowsAutoHotkeyScript;
            }
            return Start(game, GetAutoApps(game, null), startInfo, null, script, updateProgress, showStartupUntil, isAborted, loadDelay);
        }

        public static string PlayEmulator(this Game game, DataManagerBase dataManager, Action<double> updateProgress, string romPath, string emulatorId,
            string platformName, string commandLine, DateTime? showStartupUntil = null, Func<bool> isAborted = null, int loadDelay = 0,
            bool ignoreEmulatorStdWindow = false, bool skipDependencyCheck = false)
        {
            return GetEmulatorStartInfo(game, emulatorId, platformName ?? game.Platform, romPath, null, commandLine, out var emulator, out var startInfo)
                ?? Start(game, GetAutoApps(game, null), startInfo, emulator, emulator.AutoHotkeyScript, updateProgress, showStartupUntil, isAborted, loadDelay);
        }

        public static string Launch(this AdditionalApplicationBase app, bool showCommands, bool exitDosBox, bool pauseBeforeCommands, bool pauseBeforeExit, Game game,
            bool runAutoApps = true, Action<double> updateProgress = null, DateTime? showStartupUntil = null, Func<bool> isAborted = null, int loadDelay = 0,
            bool skipDependencyCheck = false)
        {
            var path = FileHelper.GetFullPath(app.ApplicationPath);
            var autoApps = runAutoApps ? GetAutoApps(game, app) : new List<AdditionalApplicationBase>();
            if (app.UseEmulator && !string.IsNullOrEmpty(app.EmulatorId ?? game?.EmulatorId))
                return GetEmulatorStartInfo(game, app.EmulatorId ?? game.EmulatorId, game?.Platform, path, app, null, out var emulator, out var emulatorStartInfo)
                    ?? Start(game, autoApps, emulatorStartInfo, emulator, emulator.AutoHotkeyScript, updateProgress, showStartupUntil, isAborted, loadDelay);
            if (string.IsNullOrWhiteSpace(app.ApplicationPath))
                return Strings.ErrorPleaseEditGameAndChooseApplication;
            var startInfo = app.UseDosBox ? GetDosBoxStartInfo(game, path, showCommands, exitDosBox, pauseBeforeCommands, pauseBeforeExit) : GetApplicationStartInfo(app.ApplicationPath, app.CommandLine);
            var script = app.UseDosBox ? Root.DataManager?.Settings?.DosBoxAutoHotkeyScript : Root.DataManager?.Settings?.WindowsAutoHotkeyScript;
            return Start(game, autoApps, startInfo, null, script, updateProgress, showStartupUntil, isAborted, loadDelay);
        }

        /// <summary>
        /// The emulator's arguments: the custom command line of the additional application started, else of the game, else the
        /// platform's own command line, else the emulator's default (%romlocation% in it standing for the ROM's quoted folder, as in
        /// the MAME full-set import's -rompath); then the quoted ROM path.
        /// </summary>
        public static string GetEmulatorCommandLine(Game game, Emulator emulator, string platformName, string romPath, AdditionalApplicationBase app = null)
        {
            var platformCommandLine = emulator.Platforms?.FirstOrDefault(p => string.Equals(p.Platform, platformName, StringComparison.OrdinalIgnoreCase))?.CommandLine;
            var commandLine = new[] { app?.CommandLine, game?.CommandLine, platformCommandLine, emulator.CommandLine }.FirstOrDefault(c => !string.IsNullOrWhiteSpace(c));
            if (!string.IsNullOrEmpty(romPath))
                commandLine = commandLine?.Replace("%romlocation%", "\"" + Path.GetDirectoryName(romPath) + "\"");
            var parts = new[] { commandLine, string.IsNullOrEmpty(romPath) ? null : "\"" + romPath + "\"" };
            return string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }

        /// <summary>The emulator and its start: its program with the command line given, else the one made for the platform and ROM; null, else the error.</summary>
        private static string GetEmulatorStartInfo(Game game, string emulatorId, string platformName, string romPath, AdditionalApplicationBase app, string commandLine, out Emulator emulator, out ProcessStartInfo startInfo)
        {
            startInfo = null;
            if (!Root.DataManager.Emulators.TryGetValue(emulatorId, out emulator))
                return Strings.ErrorEmulatorNoLongerExists;
            var emulatorPath = FileHelper.GetFullPath(emulator.ApplicationPath);
            if (string.IsNullOrWhiteSpace(emulatorPath) || !File.Exists(emulatorPath))
                return Strings.ErrorEmulatorPathFileNotFound;

            var arguments = commandLine ?? GetEmulatorCommandLine(game, emulator, platformName, romPath, app);
            startInfo = new ProcessStartInfo(emulatorPath, arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(emulatorPath)
            };
            return null;
        }

        /// <summary>A link, or a file that is not a program (a shortcut, an internet shortcut, a document), is opened through the shell.</summary>
        internal static ProcessStartInfo GetApplicationStartInfo(string applicationPath, string commandLine)
        {
            var path = applicationPath.Trim();
            if (path.Contains("://"))
                return new ProcessStartInfo(path) { UseShellExecute = true };
            var fullPath = FileHelper.GetFullPath(path);
            return new ProcessStartInfo(fullPath, commandLine ?? string.Empty)
            {
                UseShellExecute = !ProgramExtensions.Contains(Path.GetExtension(fullPath).ToLowerInvariant()),
                WorkingDirectory = Path.GetDirectoryName(fullPath)
            };
        }

        // The files that Windows starts as a process of their own; anything else is opened by the program the shell assigns to it.
        private static readonly string[] ProgramExtensions = { ".exe", ".com", ".bat", ".cmd" };

        /// <summary>
        /// DOSBox with the game's configuration and its commands: echo off unless all commands are shown, a pause first when asked,
        /// the game's mounts, then the program's folder as drive C and the program, a pause before leaving when asked, and exit.
        /// </summary>
        internal static ProcessStartInfo GetDosBoxStartInfo(Game game, string programPath, bool showCommands, bool exitDosBox, bool pauseBeforeCommands, bool pauseBeforeExit)
        {
            var dosBoxPath = !string.IsNullOrWhiteSpace(game?.CustomDosBoxVersionPath)
                ? FileHelper.GetFullPath(game.CustomDosBoxVersionPath)
                : Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox", "DOSBox.exe");
            var confPath = !string.IsNullOrWhiteSpace(game?.DosBoxConfigurationPath)
                ? FileHelper.GetFullPath(game.DosBoxConfigurationPath)
                : Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox", "dosbox.conf");
            var commands = new List<string>();
            if (!showCommands)
                commands.Add("@echo off");
            if (pauseBeforeCommands)
                commands.Add("pause");
            commands.AddRange((game?.Mounts ?? new List<Mount>()).Where(m => !string.IsNullOrWhiteSpace(m.Path)).Select(GetMountCommand));
            if (!string.IsNullOrWhiteSpace(programPath))
            {
                commands.Add("mount c \"" + Path.GetDirectoryName(programPath) + "\"");
                commands.Add("c:");
                commands.Add(Path.GetFileName(programPath));
                if (pauseBeforeExit)
                    commands.Add("pause");
                if (exitDosBox)
                    commands.Add("exit");
            }
            var startInfo = new ProcessStartInfo(dosBoxPath) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(dosBoxPath) };
            foreach (var argument in new[] { "-conf", confPath, "-noconsole" }.Concat(commands.SelectMany(c => new[] { "-c", c })))
                startInfo.ArgumentList.Add(argument);
            return startInfo;
        }

        // A disc image (Type "File") is mounted with imgmount as what MountAs says (ISO by default); a folder with mount, as a CD-ROM when MountAs says so.
        private static string GetMountCommand(Mount mount)
        {
            var letter = string.IsNullOrWhiteSpace(mount.DriveLetter) ? "d" : mount.DriveLetter.Trim();
            var path = FileHelper.GetFullPath(mount.Path.Trim());
            var kind = (mount.MountAs ?? string.Empty).Trim().ToLowerInvariant();
            var isCd = kind.Length == 0 || kind == "iso" || kind.Contains("cd");
            if (string.Equals(mount.Type, "File", StringComparison.OrdinalIgnoreCase))
                return string.Format(CultureInfo.InvariantCulture, "imgmount {0} \"{1}\" -t {2}", letter, path, isCd ? "iso" : kind);
            return string.Format(CultureInfo.InvariantCulture, "mount {0} \"{1}\"{2}", letter, path, isCd && kind.Length > 0 ? " -t cdrom" : kind == "floppy" ? " -t floppy" : string.Empty);
        }

        private static ProcessStartInfo GetScummVmStartInfo(Game game)
        {
            var scummVmPath = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "ScummVM", "scummvm.exe");
            var arguments = string.Format(CultureInfo.InvariantCulture, "--path=\"{0}\" --auto-detect", FileHelper.GetFullPath(game.ScummVmGameDataFolderPath));
            return new ProcessStartInfo(scummVmPath, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(scummVmPath) };
        }

        /// <summary>
        /// Runs the apps set to run before, raises GameLaunching, starts the process with the AutoHotkey script beside it, then,
        /// once it has exited (at once when no process was started, as for a link handed to its client), ends the script, runs the
        /// apps set to run after and raises GameExited. With a startup screen, returns only after its time (and the load delay) passed.
        /// </summary>
        private static string Start(Game game, List<AdditionalApplicationBase> autoApps, ProcessStartInfo startInfo, Emulator emulator, string autoHotkeyScript,
            Action<double> updateProgress, DateTime? showStartupUntil, Func<bool> isAborted, int loadDelay)
        {
            foreach (var before in autoApps.Where(a => a.AutoRunBefore))
                RunAutoApp(game, before);

            Game.OnGameLaunching(game, emulator);
            var error = StartProcess(startInfo, out var process);
            if (error != null)
            {
                Game.OnGameExited(game, emulator);
                return error;
            }
            GameBase.LaunchingProcess = process;
            var autoHotkey = process == null ? null : StartAutoHotkey(autoHotkeyScript, startInfo.FileName);

            var after = autoApps.Where(a => a.AutoRunAfter).ToList();
            var exited = 0;
            void OnExited()
            {
                if (Interlocked.Exchange(ref exited, 1) != 0)
                    return;
                EndProcess(autoHotkey);
                after.ForEach(a => RunAutoApp(game, a));
                Game.OnGameExited(game, emulator);
            }
            if (process == null)
                OnExited();
            else
            {
                process.EnableRaisingEvents = true;
                process.Exited += (s, e) => OnExited();
                if (process.HasExited)
                    OnExited();
            }

            var until = new[] { showStartupUntil ?? DateTime.Now, DateTime.Now.AddMilliseconds(loadDelay) }.Max();
            var begin = DateTime.Now;
            while (DateTime.Now < until && isAborted?.Invoke() != true && process?.HasExited != true)
            {
                updateProgress?.Invoke((DateTime.Now - begin).TotalMilliseconds / (until - begin).TotalMilliseconds);
                Thread.Sleep(50);
            }
            updateProgress?.Invoke(1);
            return null;
        }

        /// <summary>
        /// Writes the script into AutoHotkey's folder (ThirdParty/AutoHotkey, not shipped), {{{StartupEXE}}} standing for the started
        /// program's file name, and runs it; null when there is no script or no AutoHotkey.
        /// </summary>
        private static Process StartAutoHotkey(string script, string programPath)
        {
            var autoHotkeyPath = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "AutoHotkey", "AutoHotkey.exe");
            if (string.IsNullOrWhiteSpace(script) || !File.Exists(autoHotkeyPath))
                return null;
            try
            {
                var scriptPath = Path.Combine(Path.GetDirectoryName(autoHotkeyPath), "ValtaLor.ahk");
                File.WriteAllText(scriptPath, script.Replace("{{{StartupEXE}}}", Path.GetFileName(programPath)));
                var startInfo = new ProcessStartInfo(autoHotkeyPath) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(autoHotkeyPath) };
                startInfo.ArgumentList.Add(scriptPath);
                return Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Root.Logging?.PublishIgnoredException(ex);
                return null;
            }
        }

        private static void EndProcess(Process process)
        {
            try
            {
                if (process?.HasExited == false)
                    process.Kill();
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.ComponentModel.Win32Exception)
            {
            }
        }

        /// <summary>The game's other additional applications that run before or after it, in their order.</summary>
        private static List<AdditionalApplicationBase> GetAutoApps(Game game, AdditionalApplicationBase startedApp) =>
            game?.AdditionalApplications?.Where(a => a != startedApp && (a.AutoRunBefore || a.AutoRunAfter)).OrderBy(a => a.Priority).ToList() ?? new List<AdditionalApplicationBase>();

        /// <summary>An app run before or after the game: started as it would be itself (its emulator, DOSBox or its file), waited for when it says so.</summary>
        private static void RunAutoApp(Game game, AdditionalApplicationBase app)
        {
            ProcessStartInfo startInfo = null;
            var path = FileHelper.GetFullPath(app.ApplicationPath);
            if (app.UseEmulator && !string.IsNullOrEmpty(app.EmulatorId ?? game?.EmulatorId))
                GetEmulatorStartInfo(game, app.EmulatorId ?? game.EmulatorId, game?.Platform, path, app, null, out _, out startInfo);
            else if (app.UseDosBox)
                startInfo = GetDosBoxStartInfo(game, path, false, true, false, false);
            else if (!string.IsNullOrWhiteSpace(app.ApplicationPath))
                startInfo = GetApplicationStartInfo(app.ApplicationPath, app.CommandLine);
            if (startInfo != null && StartProcess(startInfo, out var process) == null && app.WaitForExit)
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
