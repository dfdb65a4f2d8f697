namespace Unbroken.ValtaLor.Windows.Integrations.MAME
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Plugins;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The program's own controller for MAME: versions are named as MAME's releases are (mame0250 for 0.250). The list of
    /// MAME releases and their installers are the download server's part (stubs/002).
    /// </summary>
    public class MameEmulatorPlugin : EmulatorPlugin
    {
        public override string EmulatorName => "MAME";

        /// <summary>The version of mame.exe at the path as a release name (0.250 gives mame0250), or null.</summary>
        public override string GetCurrentVersion(string applicationPath)
        {
            var path = FileHelper.GetFullPath(applicationPath);
            if (!File.Exists(path))
                return null;
            return ToReleaseName(FileVersionInfo.GetVersionInfo(path).ProductVersion);
        }

        public static string ToReleaseName(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
                return null;
            var parts = version.Trim().Split('.', ' ');
            if (parts.Length < 2 || !int.TryParse(parts[0], out var major) || !int.TryParse(parts[1], out var minor))
                return null;
            return "mame" + major.ToString(CultureInfo.InvariantCulture) + minor.ToString("000", CultureInfo.InvariantCulture);
        }

        public override IEnumerable<EmulatorControllerVersion> GetInstallableVersions() => MameDownloads.GetReleases();

        public override bool IsUpdateAvailable(Emulator emulator, out EmulatorControllerVersion latestVersion)
        {
            latestVersion = GetInstallableVersions()?.FirstOrDefault();
            var current = GetCurrentVersion(emulator?.ApplicationPath);
            return latestVersion != null && current != null && string.CompareOrdinal(latestVersion.Identifier, current) > 0;
        }

        public override EmulatorInstallResponse InstallEmulator(InstallEmulatorArgs args) => MameDownloads.Install(args);
    }
}
