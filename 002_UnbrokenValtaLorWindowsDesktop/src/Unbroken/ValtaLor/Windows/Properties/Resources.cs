using System.Drawing;
using System.Resources;

namespace Unbroken.ValtaLor.Windows.Properties;

/// <summary>
///   Pictures of the shared Windows library: read from Resources.resx beside this file.
/// </summary>
internal static class Resources
{
    private static ResourceManager resourceMan;

    internal static ResourceManager ResourceManager =>
        resourceMan ??= new ResourceManager("Unbroken.ValtaLor.Windows.Properties.Resources", typeof(Resources).Assembly);

    /// <summary>A plain placeholder picture, for the badges that have none in Images\Badges.</summary>
    internal static Bitmap Badge => (Bitmap)ResourceManager.GetObject("Badge");

    internal static Bitmap DosBox => (Bitmap)ResourceManager.GetObject("DosBox");

    internal static Icon ValtaLor => (Icon)ResourceManager.GetObject("ValtaLor");
}
