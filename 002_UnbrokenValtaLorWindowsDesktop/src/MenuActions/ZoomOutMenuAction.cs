/*
 * Lowers the main view model's BoxSize by 0.001 on each selection, flooring it at 0.1, inside a
 * WaitCursor scope.
 */
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ZoomOutMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // From 0.101 down the value snaps to 0.1, e.g. 0.1005 becomes 0.1 rather than
                // 0.0995.
                if (App.MainViewModel.BoxSize <= 0.101)
                {
                    App.MainViewModel.BoxSize = 0.1;
                }
                else
                {
                    App.MainViewModel.BoxSize -= 0.001;
                }
            }
        }

        public static void Go()
        {
            new ZoomOutMenuAction().OnSelect();
        }
    }
}
