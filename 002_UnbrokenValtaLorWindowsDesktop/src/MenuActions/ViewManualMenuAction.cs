/*
 * Opens a game's manual and shows any error text the open attempt returns. Go picks the game of
 * the first selected item in the main content view, or null along the same chain of checks, and
 * passes it to a new instance.
 */
using System.Linq;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public class ViewManualMenuAction : MenuActionBase
  {
    public ViewManualMenuAction(Unbroken.ValtaLor.Windows.Data.Game game)
      : base(game)
    {
    }

    public override void OnSelect()
    {
      using (new WaitCursor())
      {
        // With ?., a null game reaches IsNullOrEmpty as null. So both a missing game and an empty
        // manual path return silently.
        if (string.IsNullOrEmpty(this.Game?.GetManualPath()))
          return;
        // Failure is reported through the returned string, not an exception. A null or empty
        // result means nothing is shown.
        string errMsg = this.Game.OpenManual();
        if (string.IsNullOrEmpty(errMsg))
          return;
        MessageBoxManager.ShowError(errMsg);
      }
    }

    public static void Go()
    {
      Unbroken.ValtaLor.Windows.Data.Game game;
      if (App.MainViewModel == null)
      {
        game = (Unbroken.ValtaLor.Windows.Data.Game) null;
      }
      else
      {
        ContentViewModelBase contentViewModel = App.MainViewModel.ContentViewModel;
        if (contentViewModel == null)
        {
          game = (Unbroken.ValtaLor.Windows.Data.Game) null;
        }
        else
        {
          System.Collections.Generic.IList<ItemViewModelBase> selectedItems = contentViewModel.SelectedItems;
          if (selectedItems != null)
          {
            ItemViewModelBase itemViewModelBase = selectedItems.FirstOrDefault<ItemViewModelBase>();
            game = itemViewModelBase != null ? itemViewModelBase.Game : (Unbroken.ValtaLor.Windows.Data.Game) null;
          }
          else
            game = (Unbroken.ValtaLor.Windows.Data.Game) null;
        }
      }
      new ViewManualMenuAction(game).OnSelect();
    }
  }
}
