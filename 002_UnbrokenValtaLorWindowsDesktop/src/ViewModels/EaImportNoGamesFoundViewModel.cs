/*
 * Shows a dead-end page when no further EA games were found. The Next button is hidden, so the
 * user can only go back to the custom options page, and Validate always passes.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class EaImportNoGamesFoundViewModel : WizardPageViewModelBase {
        public string PageContent => Properties.Strings.LabelNoAdditionalEaGames;

        public EaImportNoGamesFoundViewModel()
        {
            Title = Properties.Strings.LabelNoAdditionalGamesWereFound;
            ShowNextButton = false;
            BackType = typeof(EaImportCustomOptionsViewModel);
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

        public override bool Validate() => true;
    }
}
