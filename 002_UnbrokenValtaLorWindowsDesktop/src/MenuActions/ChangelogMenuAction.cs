/*
 * Shows the changelog form as a modal dialog inside a WaitCursor scope. The using declaration
 * disposes the form after ShowDialog returns and the block ends.
 */
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ChangelogMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                using var changelogForm = new ChangelogForm();
                changelogForm.ShowDialog();
            }
        }

        public static void Go()
        {
            new ChangelogMenuAction().OnSelect();
        }
    }
}
