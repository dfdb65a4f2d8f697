/*
 * Dead-end wizard page shown when no further games were found. It shows a message and hides Next,
 * and Back returns to the custom-options page. Its hooks do nothing, and Validate always returns
 * true.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class UbisoftImportNoGamesFoundViewModel : WizardPageViewModelBase
	{
		public string PageContent => Strings.LabelNoAdditionalUbisoftGames;

		public UbisoftImportNoGamesFoundViewModel()
		{
			Title = Strings.LabelNoAdditionalGamesWereFound;
			BackType = typeof(UbisoftImportCustomOptionsViewModel);
			ShowNextButton = false;
		}

		public override void OnActivated()
		{
		}

		public override void OnCancelled()
		{
		}

		public override void OnDeactivated()
		{
		}

		public override bool Validate()
		{
			return true;
		}
	}
}
