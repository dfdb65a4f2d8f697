using Unbroken.Items;

namespace ValtaLor.Identifiers;

/// <summary>Premium check under the name its callers use; the check itself is <see cref="IteratorInfo.CreateInvalidInfo"/>.</summary>
internal static class Asset
{
    internal static bool Protect() => IteratorInfo.CreateInvalidInfo();
}
