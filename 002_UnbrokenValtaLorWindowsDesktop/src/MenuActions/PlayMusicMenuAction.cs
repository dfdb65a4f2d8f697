/*
 * Starts music playback through the main view model's controls while a wait cursor shows; Go
 * builds a fresh instance and selects it.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;


namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class PlayMusicMenuAction : MenuActionBase
    {        
        #region Overrides of MenuActionBase

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                App.MainViewModel.ControlsViewModel.Play();
            }
        }

        #endregion

        public static void Go()
        {
            new PlayMusicMenuAction().OnSelect();
        }
    }
}
