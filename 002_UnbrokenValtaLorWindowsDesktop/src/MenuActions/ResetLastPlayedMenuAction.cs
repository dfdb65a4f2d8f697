/*
 * Clears the last-played date of one or more games after a yes/no prompt that defaults to No. The
 * data manager is reloaded first; then only games whose id is still in the manager are cleared,
 * the manager is saved, a count message is shown and the side bar is repopulated. Go uses the
 * games of the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ResetLastPlayedMenuAction : MenuActionBase
    {
        public ResetLastPlayedMenuAction(Game game) : base(game)
        {
        }

        public ResetLastPlayedMenuAction(IEnumerable<Game> games) : base(games)
        {
        }

        #region Overrides of MenuActionBase

        public override void OnSelect()
        {
            // Are you sure?
            if (MessageBoxManager.PromptYesNo(String.Format(Strings.PromptAreYouSureResetLastPlayed, Games.Count()), MessageBoxResult.No) == 
                MessageBoxResult.No) return;

            // Reset
            if (Games != null && Games.Any())
            {
                Root.DataManager.ReloadIfNeeded();

                foreach (var game in Games)
                {
                    // Games missing from the reloaded manager are skipped, though they still count
                    // in the number reported below.
                    if (Root.DataManager.Games.ContainsKey(game.Id))
                    {
                        game.LastPlayedDate = null;
                    }
                }

                Root.DataManager.Save();
                MessageBoxManager.ShowInfo(String.Format(Strings.PromptResetLastPlayedSuccess, Games.Count()));
                App.MainViewModel?.SideBarViewModel?.Repopulate(true, true);
            }
        }

        #endregion

        public static void Go()
        {
            new ResetLastPlayedMenuAction(
                App.MainViewModel?.ContentViewModel?.SelectedItems?.Select((g) => g.Game)
                ).OnSelect();
        }
    }
}
