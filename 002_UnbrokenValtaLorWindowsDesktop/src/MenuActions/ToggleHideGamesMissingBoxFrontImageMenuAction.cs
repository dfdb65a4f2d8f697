/*
 * Flips the flag that hides games missing a box front image and repopulates the sidebar. Only
 * turning the flag on calls the inherited ProcessMissingMedia, with recheck false. Go runs this
 * from a new instance.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleHideGamesMissingBoxFrontImageMenuAction : MissingMediaMenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.HideGamesMissingBoxFrontImage = !App.MainViewModel.HideGamesMissingBoxFrontImage;
                App.MainViewModel.SideBarViewModel.Repopulate( true );
                if( App.MainViewModel.HideGamesMissingBoxFrontImage ) {
                    ProcessMissingMedia( recheck :false );
                }
            }
        }

        public static void Go()
        {
            new ToggleHideGamesMissingBoxFrontImageMenuAction().OnSelect();
        }
    }
}
