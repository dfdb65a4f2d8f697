/*
 * Closes the main view model while a wait cursor shows. Go creates a new instance and runs the
 * same action.
 */
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ExitMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                App.MainViewModel.Close();
            }
        }

        public static void Go()
        {
            new ExitMenuAction().OnSelect();
        }
    }
}
