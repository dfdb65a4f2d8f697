/*
 * Toggles music auto-play by flipping the view model flag, then saves that same captured value to
 * Settings.AutoPlayMusic through the lambda given to DataManager.BackgroundReloadSave.
 */
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class AutoPlayMusicMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                var value = !App.MainViewModel.AutoPlayMusic;
                App.MainViewModel.AutoPlayMusic = value;
                Root.DataManager.BackgroundReloadSave(() => Root.DataManager.Settings.AutoPlayMusic = value);
            }
        }

        public static void Go()
        {
            new AutoPlayMusicMenuAction().OnSelect();
        }
    }
}
