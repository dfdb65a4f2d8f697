namespace Unbroken.ValtaLor.Windows.Properties;

/// <summary>
///   Path geometry data (WPF path markup, 24 x 24 units) of the storefront icons.
/// </summary>
internal static class GraphicPaths
{
    internal const string AmazonIcon = "M3,15 Q12,21 21,15 L20,18 M21,15 L18,14 M7,4 H17 V11 H7 Z";

    internal const string EaIcon = "M12,2 A10,10 0 1 1 11.99,2 Z M6,9 H11 M6,12 H10 M6,15 H11 M13,15 L15.5,8 L18,15 M14,13 H17";

    internal const string EpicGamesIcon = "M4,2 H20 V18 L12,22 L4,18 Z M8,6 V15 H12 M8,6 H12 M8,10.5 H11";

    internal const string GogIcon = "M2,2 H22 V22 H2 Z M6,7 H10 V12 H6 Z M14,7 H18 V12 H14 Z M6,15 H18 V17 H6 Z";

    internal const string SteamIcon = "M12,2 A10,10 0 1 1 11.99,2 Z M15,7 A3,3 0 1 1 14.99,7 Z M4,15 L12,18 L15,10";

    internal const string UbisoftIcon = "M12,2 A10,10 0 1 1 11.99,2 Z M12,6 A6,6 0 1 0 18,12 M12,10 A2,2 0 1 1 11.99,10 Z";

    internal const string XboxIcon = "M12,2 A10,10 0 1 1 11.99,2 Z M6,6 Q12,12 18,18 M18,6 Q12,12 6,18";
}
