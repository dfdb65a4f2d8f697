/*
 * Flips the box of the first selected item under a wait cursor; nothing happens without a
 * selection or when that item is not a box item.
 */
using System.Linq;

#nullable enable

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class FlipBoxMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                (App.MainViewModel?.ContentViewModel?.SelectedItems?.FirstOrDefault() as Desktop.ViewModels.BoxItemViewModel)?.FlipBox();
            }
        }

        public static void Go()
        {
            new FlipBoxMenuAction().OnSelect();
        }
    }
}
