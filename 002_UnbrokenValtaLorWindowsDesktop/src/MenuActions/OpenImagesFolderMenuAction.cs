/*
 * Opens the images folder of the first selected game and shows any error message that opening
 * returns.
 */
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions;

public class OpenImagesFolderMenuAction
    : MenuActionBase
{
    #region Initialization

    public OpenImagesFolderMenuAction(
            Game game
        )
        : base(game)
    {
    }

    #endregion

    public override void OnSelect()
    {
        using (new WaitCursor())
        {
            // With no game there is nothing to open, so the action returns quietly.
            if (Game is not { } game)
            {
                return;
            }

            // A null or empty result means success; any other text is shown as an error.
            var error = game.OpenImagesFolder();
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxManager.ShowError(error);
            }
        }
    }

    public static void Go()
    {
        var game = App.MainViewModel?.ContentViewModel?.SelectedItems?.FirstOrDefault()?.Game;
        new OpenImagesFolderMenuAction(game)
            .OnSelect();
    }
}
