/*
 * Moves keyboard focus to the sidebar search under a wait cursor, first showing the sidebar if it
 * is hidden.
 */
#nullable enable

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class FocusSearchMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (!App.MainViewModel.ShowSideBar)
                {
                    App.MainViewModel.ShowSideBar = true;
                }

                // Runs whether or not the sidebar was already visible.
                App.MainViewModel.SideBarViewModel.FocusSearch();
            }
        }

        public static void Go()
        {
            new FocusSearchMenuAction().OnSelect();
        }
    }
}
