namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;

    public class EpicGamesImportNoGamesFoundViewModel : WizardPageViewModelBase
    {
        public EpicGamesImportNoGamesFoundViewModel()
        {
            Title = Strings.LabelNoAdditionalGamesWereFound;
            BackType = typeof(EpicGamesImportCustomOptionsViewModel);
            ShowNextButton = false;
        }

        public string PageContent => Strings.LabelNoAdditionalEpicGames;

        public override void OnActivated() { }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        public override bool Validate() => true;
    }
}
