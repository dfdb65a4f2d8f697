using System.Drawing;

namespace Unbroken.ValtaLor.Windows.Desktop.Properties;

internal partial class Resources
{
    /// <summary>
    ///   The error picture that Forms/ErrorsForm and Forms/ErrorsKeepForm show as their icon.
    /// </summary>
    internal static Bitmap Error => (Bitmap)ResourceManager.GetObject("Error", resourceCulture);
}
