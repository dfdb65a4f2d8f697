// Stand-in for the maker's telemetry service (usage events sent to the maker's server).
// No server is reached here: every event is dropped, as nothing is sent.
using System;

namespace Unbroken;

public static class Telemetry
{
    public static void AccountChanged(string cloudAuthenticationToken)
    {
    }

    public static void LicenseChanged(Guid licenseId)
    {
    }

    public static void MainWindowOpened()
    {
    }

    public static void ViewChanged(string view)
    {
    }
}
