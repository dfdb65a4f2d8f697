namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class AboutMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                using (var form = new Forms.AboutForm())
                {
                    form.ShowDialog();
                }
            }
        }

        public static void Go()
        {
            new AboutMenuAction().OnSelect();
        }
    }
}
