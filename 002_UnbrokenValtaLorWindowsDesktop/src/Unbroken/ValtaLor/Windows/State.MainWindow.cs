namespace Unbroken.ValtaLor.Windows;

public static partial class State
{
    /// <summary>Whether the main window is the active window (set by its Activated and Deactivated events).</summary>
    public static bool MainWindowActive { get; set; }

    /// <summary>An id of this computer sent with the update check; none is kept by this program.</summary>
    public static string MachineId { get; set; }
}
