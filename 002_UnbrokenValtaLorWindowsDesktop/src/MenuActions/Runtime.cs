using Unbroken.Items;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>Premium check under the name its callers use; the check itself is <see cref="IteratorInfo.CreateInvalidInfo"/>.</summary>
    internal static class Runtime
    {
        internal static bool PremiumFeatures => IteratorInfo.CreateInvalidInfo();
    }
}
