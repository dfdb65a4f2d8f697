using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames.Models;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The wizard page that reads the Epic Games account's games (after a login when needed), leaving out those
    /// already in the library unless duplicates are wanted, and goes on to the game list, the no-games or the no-access page.
    /// </summary>
    public class EpicGamesImportParseViewModel : WizardPageViewModelBase
    {
        private bool _isLoading;
        private bool _cancelled;

        public EpicGamesImportParseViewModel()
        {
            Title = Strings.HeaderEpicGamesImportWait;
            ShowBackButton = false;
            ShowNextButton = false;
        }

        public IReadOnlyList<EpicGame> Games { get; private set; }

        public string PageContent => Strings.MessageEpicGamesImportWait;

        public override void OnActivated()
        {
            _cancelled = false;
            if (_isLoading)
                return;

            _isLoading = true;
            Games = null;
            Threading.PriorityQueue(LoadGames);
        }

        public override void OnCancelled()
        {
            _cancelled = true;
        }

        public override void OnDeactivated() { }

        public override bool Validate() => true;

        private void LoadGames()
        {
            if (!Epic.IsLoggedIn())
                Threading.Invoke(() => Epic.Login(), DispatcherPriority.Input);

            var importDuplicates = WizardViewModel?.GetPage<EpicGamesImportCustomOptionsViewModel>()?.ForceImportDuplicates == true;
            Games = Epic.IsLoggedIn()
                ? Epic.GetLibraryDictionary()?.Values
                    .Where(g => importDuplicates || !Root.DataManager.ContainsEpicGameId(g.GameId))
                    .OrderBy(g => g.Title)
                    .ToList()
                : null;

            _isLoading = false;
            if (_cancelled)
                return;

            if (Games == null)
                Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(EpicGamesImportNoAccessViewModel)), DispatcherPriority.Input);
            else if (Games.Count == 0)
                Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(EpicGamesImportNoGamesFoundViewModel)), DispatcherPriority.Input);
            else
                Threading.Invoke(() => WizardViewModel?.NextPage(), DispatcherPriority.Input);
        }
    }
}
