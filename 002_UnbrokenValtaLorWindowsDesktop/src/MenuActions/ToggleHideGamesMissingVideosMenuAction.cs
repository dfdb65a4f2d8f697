/*
 * Flips the flag that hides games missing videos and repopulates the sidebar. Only turning the
 * flag on calls the inherited ProcessMissingMedia, with recheck false. Go runs this from a new
 * instance.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleHideGamesMissingVideosMenuAction : MissingMediaMenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.HideGamesMissingVideos = !App.MainViewModel.HideGamesMissingVideos;
                App.MainViewModel.SideBarViewModel.Repopulate( true );
                if( App.MainViewModel.HideGamesMissingVideos ) {
                    ProcessMissingMedia( recheck: false );
                }
            }
        }

        public static void Go()
        {
            new ToggleHideGamesMissingVideosMenuAction().OnSelect();
        }
    }
}
