/*
 * Clears the image caches of a given set of games through Threading.Queue and then repopulates the
 * side bar. Go passes the games of the currently selected items.
 */
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;


namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class RefreshSelectedImagesMenuAction : MenuActionBase
    {
        public RefreshSelectedImagesMenuAction(IEnumerable<Game> games) : base(games)
        {
        }       

        #region Overrides of MenuActionBase

        public override void OnSelect()
        {
            Threading.Queue(RefreshImages);
        }

        #endregion

        public static void Go()
        {
            new RefreshSelectedImagesMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.Select(i => i.Game)).OnSelect();
        }

        void RefreshImages()
        {
            using (new WaitCursor())
            {
                // Remove the cached images
                foreach (var game in Games)
                {
                    // Every game clears its own caches before the single repopulate that follows,
                    // so the side bar reloads once for the whole batch.
                    game.ClearAllImageCaches();
                }

                // Refresh monitors
                App.MainViewModel.SideBarViewModel.Repopulate(true, true);
            }
        }
    }
}
