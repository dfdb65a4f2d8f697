/*
 * Flips the flag that hides games missing a clear logo image and repopulates the sidebar. Only
 * when the flag has just been turned on does it call the inherited ProcessMissingMedia with
 * recheck false. Go runs this from a new instance.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleHideGamesMissingClearLogoImageMenuAction : MissingMediaMenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.HideGamesMissingClearLogoImage = !App.MainViewModel.HideGamesMissingClearLogoImage;
                App.MainViewModel.SideBarViewModel.Repopulate( true ); 
                if( App.MainViewModel.HideGamesMissingClearLogoImage ) {
                    ProcessMissingMedia( recheck: false );
                }
            }
        }

        public static void Go()
        {
            new ToggleHideGamesMissingClearLogoImageMenuAction().OnSelect();
        }
    }
}
