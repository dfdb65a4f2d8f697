/*
 * Shows a dead-end page when the EA account cannot be read. The Next button is hidden, so the user
 * can only go back to the custom options page, and Validate always passes.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class EaImportNoAccessViewModel : WizardPageViewModelBase {
        public string PageContent => Properties.Strings.LabelEaGamesImportCannotAccessPageContent;

        public EaImportNoAccessViewModel()
        {
            Title = Properties.Strings.LabelYourAccountCouldNotBeAccessed;
            BackType = typeof(EaImportCustomOptionsViewModel);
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

        public override bool Validate() => true;
    }
}
