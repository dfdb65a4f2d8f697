/*
 * Toggles video auto-play by flipping the view model flag, then saves the same captured value
 * through BackgroundReloadSave to a setting with a different name, Settings.AutoPlayDetailsVideo.
 */
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class AutoPlayVideosMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                var value = !App.MainViewModel.AutoPlayVideos;
                App.MainViewModel.AutoPlayVideos = value;
                Root.DataManager.BackgroundReloadSave(() => Root.DataManager.Settings.AutoPlayDetailsVideo = value);
            }
        }

        public static void Go()
        {
            new AutoPlayVideosMenuAction().OnSelect();
        }
    }
}
