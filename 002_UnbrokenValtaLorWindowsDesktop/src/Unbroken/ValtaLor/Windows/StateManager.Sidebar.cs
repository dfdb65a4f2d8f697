using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows;

public sealed partial class StateManager
{
    /// <summary>The platform, platform category or playlist whose details the sidebar's selection shows (null when the selection is none of them).</summary>
    public object SelectedPlatform { get; set; }
}
