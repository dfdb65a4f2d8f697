/*
 * Opens a fixed tutorial playlist link through Root.OpenWebLink inside a wait cursor. Go runs this
 * from a new instance.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class TutorialsMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                Root.OpenWebLink( "https://www.youtube.com/playlist?list=PL6pTDaHeAz-WMcNURVPU-1xLN_TVpT3FB" );
            }
        }

        public static void Go()
        {
            new TutorialsMenuAction().OnSelect();
        }
    }
}
