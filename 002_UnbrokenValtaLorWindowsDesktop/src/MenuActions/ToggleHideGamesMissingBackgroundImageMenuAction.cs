/*
 * Flips the flag that hides games missing a background image and repopulates the sidebar. Only
 * when the flag has just been turned on does it call the inherited ProcessMissingMedia with
 * recheck false. Go runs this from a new instance.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleHideGamesMissingBackgroundImageMenuAction : MissingMediaMenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.HideGamesMissingBackgroundImage = !App.MainViewModel.HideGamesMissingBackgroundImage;
                App.MainViewModel.SideBarViewModel.Repopulate( true );
                if( App.MainViewModel.HideGamesMissingBackgroundImage ) {
                    ProcessMissingMedia( recheck:false );
                }
            }
        }

        public static void Go()
        {
            new ToggleHideGamesMissingBackgroundImageMenuAction().OnSelect();
        }
    }
}
