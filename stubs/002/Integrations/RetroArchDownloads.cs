// Stand-in for the RetroArch download server (buildbot builds, cores and installers): nothing is offered for download.
// It holds only the server's answers; unpacking the download and making the emulator entry are the program's (src/Unbroken/ValtaLor/Windows/Integrations/RetroArch.cs).
namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System;
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Plugins;

    public static partial class RetroArch
    {
        public static IEnumerable<EmulatorControllerVersion> GetDownloadableVersions() => new EmulatorControllerVersion[0];

        /// <summary>Downloads the RetroArch archive of the version (the newest when null) and answers the downloaded file's path.</summary>
        internal static string DownloadArchive(string version, Action<double> reportProgress, Func<bool> isCancelled)
        {
            throw new InvalidOperationException("No RetroArch download is available.");
        }

        /// <summary>Downloads a core (its file name without .dll) into the cores folder of the RetroArch at the path.</summary>
        public static void DownloadCore(string applicationPath, string core)
        {
            throw new InvalidOperationException("No RetroArch core download is available: " + core);
        }
    }
}
