/*
 * Flips the scroll-bar visibility flag on the main view model inside a wait cursor. Go runs this
 * from a new instance.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleScrollBarMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.ShowScrollBar = !App.MainViewModel.ShowScrollBar;
            }
        }

        public static void Go()
        {
            new ToggleScrollBarMenuAction().OnSelect();
        }
    }
}
