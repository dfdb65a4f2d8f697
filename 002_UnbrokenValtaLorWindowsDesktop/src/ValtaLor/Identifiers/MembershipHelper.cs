using Unbroken.Items;

namespace ValtaLor.Identifiers;

/// <summary>Premium check under the name its callers use; the check itself is <see cref="IteratorInfo.CreateInvalidInfo"/>.</summary>
internal static class MembershipHelper
{
    internal static bool IsPremium() => IteratorInfo.CreateInvalidInfo();
}
