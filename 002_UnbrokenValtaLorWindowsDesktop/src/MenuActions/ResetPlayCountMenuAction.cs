/*
 * Resets play count and play time to zero for one or more games. Unlike the last-played reset, the
 * confirmation appears only when the collection is non-empty, and a No answer leaves everything
 * untouched. After a reload, only games still present in the data manager are changed; then the
 * manager is saved, a count message is shown and the side bar is repopulated.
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
    public class ResetPlayCountMenuAction : MenuActionBase
    {
 
        public ResetPlayCountMenuAction(Game game) : base(game)
        {
        }

        public ResetPlayCountMenuAction(IEnumerable<Game> games) : base(games)
        {
        }
        #region Overrides of MenuActionBase

        public override void OnSelect()
        {
            if (Games != null && Games.Any())
            {
                // Are you sure?
                if (MessageBoxManager.PromptYesNo(String.Format(Strings.PromptAreYouSureResetPlayCountAndPlayTime, Games.Count()), MessageBoxResult.No) == MessageBoxResult.No) return;

                Root.DataManager.ReloadIfNeeded();

                foreach (var game in Games)
                {
                    // Both counters are reset together; a game whose id is not in the reloaded
                    // manager keeps its values but still counts in the success message.
                    if (Root.DataManager.Games.ContainsKey(game.Id))
                    {
                        game.PlayCount = 0;
                        game.PlayTime = 0;
                    }
                }

                Root.DataManager.Save();
                MessageBoxManager.ShowInfo(String.Format(Strings.PromptResetPlayCountAndTimeSuccess, Games.Count()));
                App.MainViewModel?.SideBarViewModel?.Repopulate(true, true);
            }
        }

        #endregion

        public static void Go()
        {
            new ResetPlayCountMenuAction(
                App.MainViewModel?.ContentViewModel?.SelectedItems?.Select((g) => g.Game)
                ).OnSelect();
        }
    }
}
