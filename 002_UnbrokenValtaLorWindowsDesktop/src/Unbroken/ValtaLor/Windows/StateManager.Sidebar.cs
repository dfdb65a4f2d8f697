using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows;

public sealed partial class StateManager
{
    /// <summary>The platform whose details the sidebar's selection shows (null when the selection is not a platform).</summary>
    public Platform SelectedPlatform { get; set; }
}
