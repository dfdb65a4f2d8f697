/*
 * Flips the controls-bar visibility flag on the main view model and refreshes its data, inside a
 * wait cursor. The static Go runs this from a fresh instance.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleButtonBarMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.ShowControlsBar = !App.MainViewModel.ShowControlsBar;
                App.MainViewModel.RefreshData();
            }
        }

        public static void Go()
        {
            new ToggleButtonBarMenuAction().OnSelect();
        }
    }
}
