using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Integrations.Ea;
using Unbroken.ValtaLor.Windows.Integrations.Ea.Models;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class EaImportAccountParseViewModel : WizardPageViewModelBase
	{
		bool _IsCancelled;
		bool _IsInitialized;
		IReadOnlyList<EaGame>? _Games;

		public IReadOnlyList<EaGame>? Games
		{
			get => _Games;
			private set => _Games = value;
		}

		public string PageContent => Strings.MessageEaImportWait;

		public EaImportAccountParseViewModel()
		{
			Title = Strings.HeaderEaImportWait;
			ShowBackButton = false;
			ShowNextButton = false;
			_IsInitialized = false;
			_IsCancelled = false;
		}

		public override void OnActivated()
		{
			// Cleared on each activation so a cancel from an earlier visit does not block
			// navigation after a later fetch.
			_IsCancelled = false;

			// Run is queued once per pass. Run clears the flag after fetching, so a later
			// activation fetches again.
			if (!_IsInitialized)
			{
				_IsInitialized = true;
				Games = null;

				Threading.PriorityQueue(Run);
				return;
			}
		}

		public override void OnCancelled()
		{
			_IsCancelled = true;
		}

		public override void OnDeactivated()
		{
		}

		void Run()
		{
			if (EaAccount.Login())
			{
				WaitCursor cursor = new WaitCursor();

				// False, which hides already known games, when the wizard or options page is
				// absent.
				bool showDuplicates = WizardViewModel?.GetPage<EaImportCustomOptionsViewModel>()?.ImportDuplicates ?? false;

				Games = EaAccount.GetOwnedGames()
					?.Values
					.Where(g => g != null)
					.OrderBy(g => g.Title)
					.Where(g => showDuplicates || !Root.DataManager.ContainsOriginId(g.AppId))
					.ToList();

				_IsInitialized = false;

				cursor.Dispose();

				// A cancel keeps the fetched list but skips navigation.
				if (_IsCancelled)
					return;

				if((Games?.Count ?? 0) != 0)
					Threading.Invoke(() => WizardViewModel?.NextPage(), DispatcherPriority.Input);
				else
					Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(EaImportNoGamesFoundViewModel)), DispatcherPriority.Input);
			}
			else
			{
				Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(EaImportNoAccessViewModel)), DispatcherPriority.Input);
			}
		}

		public override bool Validate() => true;
	}
}
