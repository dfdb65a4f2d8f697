/*
 * Raises the main view model's BoxSize by 0.001 on each selection, capping it at 1, all inside a
 * WaitCursor scope.
 */
using System.Collections.Concurrent;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ZoomInMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // Snapping to 1 from 0.999 upward stops the step from passing the cap, e.g. 0.9995
                // becomes 1 rather than 1.0005.
                if (App.MainViewModel.BoxSize >= 0.999)
                {
                    App.MainViewModel.BoxSize = 1;
                }
                else
                {
                    App.MainViewModel.BoxSize += 0.001;
                }
            }
        }

        /// <summary>
        /// Runs the action on a new instance without a menu.
        /// </summary>
        public static void Go()
        {
            new ZoomInMenuAction().OnSelect();
        }
    }
}
