namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;

    public class EpicGamesImportNoAccessViewModel : WizardPageViewModelBase
    {
        public EpicGamesImportNoAccessViewModel()
        {
            Title = Strings.LabelYourAccountCouldNotBeAccessed;
            BackType = typeof(EpicGamesImportCustomOptionsViewModel);
            ShowNextButton = false;
        }

        public string PageContent => Strings.LabelEpicGamesImportCannotAccessPageContent;

        public override void OnActivated() { }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        public override bool Validate() => true;
    }
}
