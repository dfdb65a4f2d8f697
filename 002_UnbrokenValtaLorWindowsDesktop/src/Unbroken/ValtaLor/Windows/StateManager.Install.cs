namespace Unbroken.ValtaLor.Windows;

public sealed partial class StateManager
{
    /// <summary>Whether this is a new install: the library had no settings saved when the program loaded it.</summary>
    public bool IsNewInstall => Root.DataManager.IsNewLibrary;
}
