/*
 * Runs the step of the Origin import wizard that logs in to Origin, reads the account's owned
 * games and then moves the wizard on. Activation queues CreateOriginAccess through
 * Threading.PriorityQueue, and every page change is passed back through Threading.Invoke at Input
 * priority. A failed login leads to the no-access page, an empty result to the no-games page, and
 * otherwise to the next page. _InProgress stops a second run from starting while one is under way.
 * _CancelTask, set by OnCancelled, skips the navigation once the fetch ends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Integrations.Origin;
using Unbroken.ValtaLor.Windows.Integrations.Origin.Model;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OriginImportAccountParseViewModel : WizardPageViewModelBase
    {
        private bool _CancelTask;
        private bool _InProgress;
        private IReadOnlyList<OriginGame> _OriginGames;

        public IReadOnlyList<OriginGame> Games
        {
            get => _OriginGames;
            private set => _OriginGames = value;
        }

        public string PageContent => Strings.MessageOriginImportWait;

        public OriginImportAccountParseViewModel()
        {
            Title = Strings.HeaderOriginImportWait;
            ShowBackButton = false;
            ShowNextButton = false;

            _InProgress = false;
            _CancelTask = false;
        }

        public override void OnActivated()
        {
            // The cancel flag is reset on every activation, so an earlier cancel cannot block this
            // run's navigation. If a run is already in progress, it returns early and that run
            // carries on.
            _CancelTask = false;

            if (_InProgress)
            {
                return;
            }

            _InProgress = true;
            // Cleared so that a list from an earlier run is not kept while the new fetch runs.
            Games = null;

            Threading.PriorityQueue(CreateOriginAccess);
        }

        public override void OnCancelled()
        {
            _CancelTask = true;
        }

        public override void OnDeactivated()
        {
        }

        private void CreateOriginAccess()
        {
            // A failed login clears _InProgress and leaves Games null.
            if (!OriginAccount.Login())
            {
                _InProgress = false;
                Threading.Invoke(() => { WizardViewModel?.GoToPageType(typeof(OriginImportNoAccessViewModel)); }, DispatcherPriority.Input);
            }
            else
            {
                void DoAddDelegate()
                {
                    WizardViewModel?.GoToPageType(typeof(OriginImportNoGamesFoundViewModel));
                }

                using (var wait = new WaitCursor())
                {
                    // This is false when there is no wizard or no custom options page.
                    var custom = WizardViewModel?.GetPage<OriginImportCustomOptionsViewModel>()?.ImportDuplicates ?? false;

                    // Null entries are dropped and the rest sorted by title. Games whose OriginId
                    // the DataManager already has are removed unless duplicates are forced. A null
                    // result from GetOwnedGames leaves Games null.
                    Games = OriginAccount.GetOwnedGames()?
                        .Values
                        .Where(g => g != null)
                        .OrderBy(g => g.Title)
                        .Where(g => custom || !Root.DataManager.ContainsOriginId(g.OriginId))
                        .ToList();

                    _InProgress = false;
                }

                // A cancel during the fetch keeps Games but does no navigation.
                if (_CancelTask)
                {
                    return;
                }

                // A null list and an empty list both lead to the no-games page.
                if (Games?.Count > 0)
                {
                    Threading.Invoke(() => { WizardViewModel?.NextPage(); }, DispatcherPriority.Input);
                }
                else
                {
                    Threading.Invoke(DoAddDelegate, DispatcherPriority.Input);
                }
            }
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
