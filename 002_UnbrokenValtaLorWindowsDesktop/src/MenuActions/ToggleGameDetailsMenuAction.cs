/*
 * Flips the game-details visibility flag. Hiding calls PauseVideo on the current details view, if
 * there is one, and showing refreshes the details. Either way, the selected item is then brought
 * into view. Go runs this from a new instance.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ToggleGameDetailsMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                App.MainViewModel.ShowGameDetails = !App.MainViewModel.ShowGameDetails;
                if( !App.MainViewModel.ShowGameDetails ) {
                    App.MainViewModel.GameDetailsViewModel?.PauseVideo();
                }
                else {
                    App.MainViewModel.ContentViewModel.RefreshGameDetails();
                }
                App.MainViewModel?.ContentViewModel?.BringSelectedItemIntoView();
            }
        }

        public static void Go()
        {
            new ToggleGameDetailsMenuAction().OnSelect();
        }
    }
}
