namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Plugins;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Search;

    /// <summary>
    /// RetroArch as the program knows it: the BIOS file each platform's core needs, retroarch.cfg (read for the folder where
    /// those files go), and its install: the downloaded archive unpacked and its emulator entry made. Downloading RetroArch is the
    /// download server's part (stubs/002).
    /// </summary>
    public static partial class RetroArch
    {
        private class BiosInfo
        {
            public BiosInfo(string fileName, string md5)
            {
                FileName = fileName;
                Md5 = md5;
            }

            public string FileName { get; }
            public string Md5 { get; }
        }

        // The BIOS file that the platform's usual core will not start without, with the MD5 of the good dump when one is known.
        private static readonly Dictionary<string, BiosInfo> s_RequiredBios = new Dictionary<string, BiosInfo>(StringComparer.OrdinalIgnoreCase)
        {
            { "Sony Playstation", new BiosInfo("scph5501.bin", "490f666e1afb15b7362b406ed1cea246") },
            { "Nintendo Game Boy Advance", new BiosInfo("gba_bios.bin", "a860e8c0b6d573d191e4ec7db1b1e4f6") },
            { "Nintendo Famicom Disk System", new BiosInfo("disksys.rom", "ca30b50f880eb660a320674ed365ef7a") },
            { "Sega CD", new BiosInfo("bios_CD_U.bin", "2efd74e3232ff260e371b99f84024f7f") },
            { "Sega Saturn", new BiosInfo("sega_101.bin", "85ec9ca47d8f6807718151cbcca8b964") },
            { "NEC TurboGrafx-CD", new BiosInfo("syscard3.pce", "38179df8f4ac870017db21ebcbf53114") },
            { "Atari Lynx", new BiosInfo("lynxboot.img", "fcd403db69f54290b51035d82f835e7b") },
            { "3DO Interactive Multiplayer", new BiosInfo("panafz10.bin", "51f2f43ae2f3508a14d9f56597e2d3ce") },
            { "SNK Neo Geo AES", new BiosInfo("neogeo.zip", null) },
            { "SNK Neo Geo CD", new BiosInfo("neocd.bin", null) },
        };

        /// <summary>The file name of the BIOS that RetroArch needs for the platform, or null when it needs none.</summary>
        public static string GetRequiredBiosFileNameForPlatform(string platform)
        {
            return platform != null && s_RequiredBios.TryGetValue(platform, out var bios) ? bios.FileName : null;
        }

        /// <summary>The required BIOS of the platform, placed in RetroArch's system folder, or null.</summary>
        public static EmulatorBiosFile[] GetBiosFilesForPlatform(string applicationPath, string platform)
        {
            if (platform == null || !s_RequiredBios.TryGetValue(platform, out var bios))
                return null;
            return new[]
            {
                new EmulatorBiosFile
                {
                    Description = platform + " BIOS (" + bios.FileName + ")",
                    RelativePath = Path.Combine(GetSystemFolder(applicationPath), bios.FileName),
                    Md5Hashes = bios.Md5 == null ? new string[0] : new[] { bios.Md5 },
                    Required = true
                }
            };
        }

        /// <summary>The system (BIOS) folder from retroarch.cfg beside the program: relative to RetroArch's folder unless absolute.</summary>
        public static string GetSystemFolder(string applicationPath)
        {
            var value = GetConfigValue(applicationPath, "system_directory");
            if (string.IsNullOrWhiteSpace(value) || value == "default")
                return "system";
            // ":\system" and ":/system" mean a folder under RetroArch's own
            if (value.StartsWith(":\\", StringComparison.Ordinal) || value.StartsWith(":/", StringComparison.Ordinal))
                return value.Substring(2);
            return value;
        }

        /// <summary>A value of retroarch.cfg beside the program, or null.</summary>
        public static string GetConfigValue(string applicationPath, string key)
        {
            if (string.IsNullOrWhiteSpace(applicationPath))
                return null;
            var configPath = Path.Combine(Path.GetDirectoryName(FileHelper.GetFullPath(applicationPath)) ?? string.Empty, "retroarch.cfg");
            return ReadConfig(configPath).TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>The settings of a RetroArch config file (lines of key = "value"); empty when the file is missing.</summary>
        public static Dictionary<string, string> ReadConfig(string configPath)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(configPath))
                return settings;
            foreach (var line in File.ReadAllLines(configPath))
            {
                var trimmed = line.Trim();
                var equals = trimmed.IndexOf('=');
                if (trimmed.StartsWith("#", StringComparison.Ordinal) || equals <= 0)
                    continue;
                settings[trimmed.Substring(0, equals).Trim()] = trimmed.Substring(equals + 1).Trim().Trim('"');
            }
            return settings;
        }

        /// <summary>
        /// Downloads RetroArch (the newest when no version is given), unpacks it into the folder (Emulators/RetroArch by default) and
        /// answers its emulator entry, with the platforms and cores the games database gives RetroArch when asked; throws on failure.
        /// </summary>
        public static Emulator DownloadAndInstall(Action<double> reportProgress, Func<bool> isCancelled, bool addPlatforms, string folder, string version)
        {
            var archive = DownloadArchive(version, reportProgress, isCancelled);
            return InstallFromArchive(archive, folder ?? Path.Combine(NamingHelper.RootFolder, "Emulators", "RetroArch"), addPlatforms, isCancelled);
        }

        /// <summary>
        /// Unpacks a RetroArch archive (zip, 7z ...) into the folder and makes the emulator entry for the retroarch.exe found in it:
        /// the games database's AutoHotkey script and, when asked, each platform it lists with its command line (the -L core),
        /// the default for the platforms that have no emulator yet.
        /// </summary>
        internal static Emulator InstallFromArchive(string archivePath, string folder, bool addPlatforms, Func<bool> isCancelled = null)
        {
            if (!SevenZip.Extract(archivePath, folder, null, isCancelled))
                throw new InvalidOperationException(Strings.ErrorArchiveCouldNotBeExtracted);
            var program = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), "retroarch.exe", StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException(Strings.ErrorEmulatorPathFileNotFound);

            var emulator = new Emulator { Title = "RetroArch", ApplicationPath = FileHelper.GetRelativePath(program), AutoHotkeyScript = LocalDbEmulator.GetAutoHotkeyScript("RetroArch") };
            Data.DataManager.GetDefaultEmulatorPauseScreenSettings(emulator.Title, out var usePauseScreen, out var suspendOnPause, out var forceFocus);
            emulator.UsePauseScreen = usePauseScreen;
            emulator.SuspendProcessOnPause = suspendOnPause;
            emulator.ForcefulPauseScreenActivation = forceFocus;
            if (addPlatforms)
            {
                var reference = LocalDbWindows.GetEmulators().FirstOrDefault(e => string.Equals(e.Name, "RetroArch", StringComparison.OrdinalIgnoreCase));
                foreach (var platform in reference?.Platforms.Where(p => !string.IsNullOrWhiteSpace(p.Platform)) ?? Enumerable.Empty<LocalDbEmulatorPlatform>())
                {
                    emulator.Platforms.Add(new EmulatorPlatform
                    {
                        Emulator = emulator.Id,
                        Platform = platform.Platform,
                        CommandLine = platform.CommandLine,
                        IsDefault = Root.DataManager?.GetDefaultEmulatorForPlatform(platform.Platform) == null
                    });
                }
            }
            return emulator;
        }

        /// <summary>Installs RetroArch for a controller's caller: a new entry (added to the emulators when asked), or the given one's folder updated.</summary>
        public static EmulatorInstallResponse Install(InstallEmulatorArgs args)
        {
            try
            {
                var update = args.UpdateEmulator;
                var folder = update == null ? null : Path.GetDirectoryName(FileHelper.GetFullPath(update.ApplicationPath));
                var emulator = DownloadAndInstall(p => args.ReportProgress?.Invoke(Strings.LabelDownloadingRetroArch, null, p), args.IsCancelled, update == null, folder, args.Version);
                if (update != null)
                    return new EmulatorInstallResponse(true, null, null);
                if (args.AddToEmulators)
                    Root.DataManager.Emulators.TryAdd(emulator.Id, emulator);
                return new EmulatorInstallResponse(true, emulator, null);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is IOException || ex is UnauthorizedAccessException || ex is System.Net.WebException)
            {
                return new EmulatorInstallResponse(false, null, string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorInstallingRetroArch, ex.Message));
            }
        }

        /// <summary>The version of the RetroArch program at the path (its file's product version), or null.</summary>
        public static string GetVersion(string applicationPath)
        {
            var path = FileHelper.GetFullPath(applicationPath);
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).ProductVersion?.Trim() : null;
        }
    }

    /// <summary>The program's own controller for RetroArch.</summary>
    public class RetroArchEmulatorPlugin : EmulatorPlugin
    {
        public override string EmulatorName => "RetroArch";

        public override string GetCurrentVersion(string applicationPath) => RetroArch.GetVersion(applicationPath);

        public override IEnumerable<EmulatorControllerVersion> GetInstallableVersions() => RetroArch.GetDownloadableVersions();

        public override bool IsUpdateAvailable(Data.Emulator emulator, out EmulatorControllerVersion latestVersion)
        {
            latestVersion = GetInstallableVersions()?.FirstOrDefault();
            var current = GetCurrentVersion(emulator?.ApplicationPath);
            return latestVersion != null && current != null && !string.Equals(latestVersion.Identifier, current, StringComparison.OrdinalIgnoreCase);
        }

        public override EmulatorInstallResponse InstallEmulator(InstallEmulatorArgs args) => RetroArch.Install(args);

        public override EmulatorBiosFile[] GetBiosFilesForPlatform(string applicationPath, string platform, string commandLine)
            => RetroArch.GetBiosFilesForPlatform(applicationPath, platform);
    }
}
