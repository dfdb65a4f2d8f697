/*
 * Shows the add-games dialog unless Root.IsLinuxWine is true. The view model is created inside the
 * priority-queued work item, and only the modal ShowDialog call is marshalled to the dispatcher at
 * Input priority.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public class WelcomeNoGamesMenuAction : MenuActionBase
  {
    public override void OnSelect()
    {
      if (Root.IsLinuxWine)
        return;
      using (new WaitCursor())
        Threading.PriorityQueue(() =>
        {
          AddGamesViewModel viewModel = new AddGamesViewModel();
          Threading.Invoke(() =>
          {
            new WindowManager().ShowDialog((object) viewModel, (object) null, (System.Collections.Generic.IDictionary<string, object>) null);
          }, System.Windows.Threading.DispatcherPriority.Input);
        });
    }

    public static void Go()
    {
      new WelcomeNoGamesMenuAction().OnSelect();
    }
  }
}
