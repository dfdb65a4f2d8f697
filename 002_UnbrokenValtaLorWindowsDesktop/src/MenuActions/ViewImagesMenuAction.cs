/*
 * Opens the picture viewer for a game. When the game's ShowBack is set and a back image is found,
 * the viewer starts from that back image; otherwise it starts from a front image. Go takes the
 * game of the first selected item in the main content view, or null when any link is missing, and
 * runs OnSelect on a new instance.
 */
using System.Collections.Generic;
using System.Linq;
using Root = Unbroken.ValtaLor.Windows.Root;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public class ViewImagesMenuAction : MenuActionBase
  {
    public ViewImagesMenuAction(Unbroken.ValtaLor.Windows.Data.Game game)
      : base(game)
    {
    }

    public override void OnSelect()
    {
      using (new WaitCursor())
      {
        if (this.Game == null)
          return;
        string imagePath = null;
        if (this.Game.ShowBack)
        {
          imagePath = this.Game.GetActualRandomBackImage();
        }
        // This is the fallback to the front image. For example, with ShowBack true and
        // GetActualRandomBackImage returning null or empty, the front image is used.
        if (!this.Game.ShowBack || string.IsNullOrEmpty(imagePath))
        {
          imagePath = this.Game.GetActualRandomFrontImage();
        }
        Threading.PriorityQueue(() => Threading.Invoke(() =>
        {
          // AlwaysShowImagesFullscreen is read when the queued work runs on the dispatcher, not
          // when OnSelect queues it.
          PictureViewerViewModel viewModel = new PictureViewerViewModel(this.Game, imagePath, Root.DataManager.Settings.AlwaysShowImagesFullscreen);
          new Caliburn.Micro.WindowManager().ShowDialog((object) viewModel, (object) null, (System.Collections.Generic.IDictionary<string, object>) null);
        }, System.Windows.Threading.DispatcherPriority.Input));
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
          IList<ItemViewModelBase> selectedItems = contentViewModel.SelectedItems;
          // Only the first of several selected items is used. An empty or null selection gives a
          // null game, and OnSelect then returns without showing anything.
          game = selectedItems != null ? selectedItems.FirstOrDefault<ItemViewModelBase>()?.Game : (Unbroken.ValtaLor.Windows.Data.Game) null;
        }
      }
      new ViewImagesMenuAction(game).OnSelect();
    }
  }
}
