/*
 * Opens a modal dialog for editing the DOSBox AutoHotkey script and saves the data store with
 * Save(false) only when the dialog returns true.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class EditAutoHotkeyScriptForDosBoxMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            var viewModel = new EditAutoHotkeyScriptViewModel(EditAutoHotkeyScriptViewModel.AutoHotkeyScriptType.DosBox);
            var windowManager = new Caliburn.Micro.WindowManager();
            var result = windowManager.ShowDialog(viewModel);
            // ShowDialog returns a nullable bool, so false or null (cancelled or closed) skips the
            // save.
            if (result == true)
            {
                Root.DataManager.Save(false);
            }
        }

        public static void Go()
        {
            new EditAutoHotkeyScriptForDosBoxMenuAction().OnSelect();
        }
    }
}
