/*
 * Opens the selected game's folder after checking that the path its launch mode needs is set; any
 * problem is shown in an error box.
 */
using System.Linq;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions;

public class OpenGameFolderMenuAction
    : MenuActionBase
{
    #region Initialization

    public OpenGameFolderMenuAction(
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
            if (Game is { } game)
            {
                // ScummVM games need a data folder path and other games need an application path;
                // if that path is empty, the action stops here before OpenFolder is tried.
                if (game.UseScummVm && string.IsNullOrEmpty(game.ScummVmGameDataFolderPath))
                {
                    MessageBoxManager.ShowError(Strings.ErrorGameDataFolderPathEmpty);
                    return;
                }
                if (!game.UseScummVm && string.IsNullOrEmpty(game.ApplicationPath))
                {
                    MessageBoxManager.ShowError(Strings.ErrorPleaseEditGameAndChooseApplication);
                    return;
                }

                // Failure comes back as a message string; null or empty means the folder opened.
                var error = Game.OpenFolder();
                if (!string.IsNullOrEmpty(error))
                {
                    MessageBoxManager.ShowError(error);
                }
            }
        }
    }

    public static void Go()
    {
        // This is null when nothing is selected, and then OnSelect does nothing.
        var game = App.MainViewModel?.ContentViewModel?.SelectedItems?.FirstOrDefault()?.Game;
        new OpenGameFolderMenuAction(game)
            .OnSelect();
    }
}
