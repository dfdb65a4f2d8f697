using Unbroken.Items;

namespace Unbroken.ValtaLor.Windows.Server;

/// <summary>Premium check under the name its callers use; the check itself is <see cref="IteratorInfo.CreateInvalidInfo"/>.</summary>
internal static class LaunchLogic
{
    internal static bool IsPremium => IteratorInfo.CreateInvalidInfo();
}
