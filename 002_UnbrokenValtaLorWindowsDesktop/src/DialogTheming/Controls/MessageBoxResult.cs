namespace Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls
{
    /// <summary>
    /// The button that closed a dialog message box; the values equal those of System.Windows.MessageBoxResult.
    /// </summary>
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
