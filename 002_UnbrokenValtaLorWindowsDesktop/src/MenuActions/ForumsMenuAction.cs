/*
 * Opens the forums web page through Root.OpenWebLink, showing a wait cursor while the call runs.
 */
#nullable enable

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ForumsMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                Root.OpenWebLink("https://forums.example/");
            }
        }

        public static void Go()
        {
            new ForumsMenuAction().OnSelect();
        }
    }
}
