namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public sealed partial class MainViewModel
{
    /// <summary>
    /// The theme's License button (MainView.xaml, bound by name); the bootstrapper refuses a MainView without it.
    /// </summary>
    public void License() => MenuActions.LicenseRegistrationMenuAction.Go();
}
