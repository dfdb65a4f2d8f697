/*
 * Starts an update check through MainViewModel.CheckForUpdates with all three flags true. If the
 * working overlay marks another task as running, an error is shown instead.
 */
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class CheckForUpdateMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            if (!App.MainViewModel.WorkingVisible)
                App.MainViewModel.CheckForUpdates(true, true, true);
            else
                MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
        }

        public static void Go()
        {
            new CheckForUpdateMenuAction().OnSelect();
        }
    }
}
