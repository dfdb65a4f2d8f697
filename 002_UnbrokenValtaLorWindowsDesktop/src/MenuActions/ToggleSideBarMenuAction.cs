/*
 * Flips the sidebar visibility flag, then schedules the selected content item to be brought into
 * view after a queue hop and an Input-priority invoke. Go runs this from a new instance.
 */
using System.Windows.Threading;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleSideBarMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.ShowSideBar = !App.MainViewModel.ShowSideBar;
                // The scroll is deferred rather than done inline. The null-conditional calls make
                // it do nothing if the content view model is absent by then.
                Threading.PriorityQueue( BringIntoViewLater );

                void BringIntoViewLater() => Threading.Invoke( BringIntoView, DispatcherPriority.Input );

                void BringIntoView()
                {
                    App.MainViewModel?.ContentViewModel?.BringSelectedItemIntoView();
                }
            }
        }

        public static void Go()
        {
            new ToggleSideBarMenuAction().OnSelect();
        }
    }
}
