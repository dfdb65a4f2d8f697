// Stand-in for the MAME release server (the list of MAME releases and their installers): no release is offered.
namespace Unbroken.ValtaLor.Windows.Integrations.MAME
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Plugins;

    public static class MameDownloads
    {
        public static IEnumerable<EmulatorControllerVersion> GetReleases() => new EmulatorControllerVersion[0];

        public static EmulatorInstallResponse Install(InstallEmulatorArgs args) => new EmulatorInstallResponse(false, null, "No MAME release is available for download.");
    }
}
