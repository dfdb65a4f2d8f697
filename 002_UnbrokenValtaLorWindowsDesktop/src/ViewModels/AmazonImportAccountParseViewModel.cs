/*
 * A wizard page that waits while the Amazon library is fetched and filtered, then moves to a page
 * chosen by the result. _isLoading stops a second load from starting when the page is activated
 * again mid-load. _cancelled stops navigation if the wizard was cancelled during the load. The
 * duplicate setting is read from the custom-options page of the same wizard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Integrations.Amazon;
using Unbroken.ValtaLor.Windows.Integrations.Amazon.Models;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AmazonImportAccountParseViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Null until a load finishes, and also null after a load when the library call returned
        /// null.
        /// </summary>
        public IReadOnlyList<AmazonGame> Games { get; private set; }

        private bool _isLoading;
        private bool _cancelled;

        public string PageContent => Strings.MessageAmazonImportWait;

        public AmazonImportAccountParseViewModel()
        {
            Title = Strings.HeaderAmazonImportWait;
            ShowBackButton = false;
            ShowNextButton = false;

            _isLoading = false;
            _cancelled = false;
        }

        public override void OnActivated()
        {
            // Reset on every activation, even while a load is running, so a load that finishes
            // after reactivation still navigates.
            _cancelled = false;

            if (!_isLoading)
            {
                _isLoading = true;

                // Clears results from an earlier run before the new load is queued.
                Games = null;

                Threading.PriorityQueue(LoadGames);
            }
        }

        public override void OnCancelled()
        {
            _cancelled = true;
        }

        public override void OnDeactivated()
        {
            
        }

        private void LoadGames()
        {
            if (!AmazonAccount.GetIsUserLoggedIn())
                AmazonAccount.Login();

            // False when the wizard or the options page is missing.
            bool importDuplicates = WizardViewModel?.GetPage<AmazonImportCustomOptionsViewModel>()?.ImportDuplicates == true;
            // The list is sorted by title, then games whose id is already stored are dropped
            // unless duplicates are forced. For example, with three games and one id already
            // stored, two games remain. A null library stays null.
            Games = AmazonGames.GetLibraryGames()?
                .OrderBy(g => g.Title)
                .Where(g => importDuplicates || !Root.DataManager.ContainsAmazonGameId(g.GameId))
                .ToList();

            // Cleared before the cancel check, so a later activation can start a new load even
            // after a cancelled one.
            _isLoading = false;

            if (_cancelled)
                return;

            // Null goes to the no-access page, an empty list to the no-games page, and anything
            // else to the next page.
            if (Games == null)
                Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(AmazonImportNoAccessViewModel)), DispatcherPriority.Input);
            else if (Games.Count == 0)
                Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(AmazonImportNoGamesFoundViewModel)), DispatcherPriority.Input);
            else
                Threading.Invoke(() => WizardViewModel?.NextPage(), DispatcherPriority.Input);
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
