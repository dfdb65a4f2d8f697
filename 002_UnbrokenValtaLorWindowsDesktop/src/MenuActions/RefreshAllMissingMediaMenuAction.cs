/*
 * Runs the base class's ProcessMissingMedia under a wait cursor with its flag set to true,
 * forwarding an optional completion callback given to the constructor.
 */
using System;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{   
    public class RefreshAllMissingMediaMenuAction : MissingMediaMenuActionBase
    {
        readonly Action _onComplete;
        public RefreshAllMissingMediaMenuAction(Action onComplete = null)
        {
            _onComplete = onComplete;
        }        
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // Refresh all...
                ProcessMissingMedia(true, _onComplete);
            }
        }

        /// <summary>
        /// Both Go overloads build a new instance and select it at once; the callback stays null
        /// unless the second overload is used.
        /// </summary>
        public static void Go()
        {
            new RefreshAllMissingMediaMenuAction().OnSelect();
        }
        
        public static void Go(Action onComplete)
        {
            new RefreshAllMissingMediaMenuAction(onComplete).OnSelect();
        }
    }
}
