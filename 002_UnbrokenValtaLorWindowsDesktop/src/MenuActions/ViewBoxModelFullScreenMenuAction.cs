/*
 * Opens a full-screen model preview dialog for a game passed in, or for the selected item of the
 * main content view. The parameterless Go yields a null game when any link in that chain is
 * missing, and the game overload then returns at once. Otherwise
 * BroadcasterObserverID.AssetTransformerProxy() decides the path. When it returns false, a yes/no
 * prompt is shown and Yes opens a web link. When it returns true, the dialog is queued onto the
 * dispatcher.
 */
using Caliburn.Micro;
using Root = Unbroken.ValtaLor.Windows.Root;
using Unbroken;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public static class ViewBoxModelFullScreenMenuAction
  {
    public static void Go()
    {
      // A null main view model, content view model or selected item each yields a null game.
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
          ItemViewModelBase selectedItem = contentViewModel.GetSelectedItem();
          game = selectedItem != null ? selectedItem.Game : (Unbroken.ValtaLor.Windows.Data.Game) null;
        }
      }
      ViewBoxModelFullScreenMenuAction.Go(game);
    }

    public static void Go(Unbroken.ValtaLor.Windows.Data.Game game)
    {
      if (game == null)
        return;
      // On this branch no preview is shown even if the user answers Yes; only the link opens.
      if (!global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy())
      {
        if (MessageBoxManager.PromptYesNo(Strings.MessageThisFeatureIsPremium, MessageBoxResult.Yes) != MessageBoxResult.Yes)
          return;
        Root.OpenWebLink("https://www.app-site.example/premium");
      }
      else
      {
        // The work item is handed to Threading.PriorityQueue. From there, creating the view model
        // and calling ShowDialog are invoked on the dispatcher at Input priority.
        using (new WaitCursor())
          Threading.PriorityQueue(() => Threading.Invoke(() =>
          {
            FullscreenModelPreviewViewModel viewModel = new FullscreenModelPreviewViewModel(game);
            new WindowManager().ShowDialog((object) viewModel, (object) null, (System.Collections.Generic.IDictionary<string, object>) null);
          }, System.Windows.Threading.DispatcherPriority.Input));
      }
    }
  }
}
