using Unbroken.Items;

namespace Unbroken.ValtaLor.Plugins;

/// <summary>BigBox is a premium feature: this is the premium check under the name its caller uses; the check itself is <see cref="IteratorInfo.CreateInvalidInfo"/>.</summary>
internal static class BigBoxPlatformHelper
{
    internal static bool IsBigBoxPlatformEnabled => IteratorInfo.CreateInvalidInfo();
}
