// Stand-in for the RetroArch download server (buildbot builds, cores and installers): nothing is offered for download.
namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System;
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Plugins;
    using Unbroken.ValtaLor.Windows.Data;

    public static partial class RetroArch
    {
        public static Emulator DownloadAndInstall(Action<double> reportProgress, Func<bool> isCancelled, bool addPlatforms, string folder, string version)
        {
            throw new InvalidOperationException("No RetroArch download is available.");
        }

        public static IEnumerable<EmulatorControllerVersion> GetDownloadableVersions() => new EmulatorControllerVersion[0];

        public static EmulatorInstallResponse Install(InstallEmulatorArgs args) => new EmulatorInstallResponse(false, null, "No RetroArch download is available.");

        /// <summary>Downloads a core (its file name without .dll) into the cores folder of the RetroArch at the path.</summary>
        public static void DownloadCore(string applicationPath, string core)
        {
            throw new InvalidOperationException("No RetroArch core download is available: " + core);
        }
    }
}
