/*
 * Opens the issue-reporting web page under a wait cursor; Go creates an instance and selects it.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ReportIssueMenuAction : MenuActionBase
    {
        #region Overrides of MenuActionBase

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                Root.OpenWebLink("https://www.product.example/links/issue");
            }
        }

        #endregion

        public static void Go()
        {
            new ReportIssueMenuAction().OnSelect();
        }
    }
}
