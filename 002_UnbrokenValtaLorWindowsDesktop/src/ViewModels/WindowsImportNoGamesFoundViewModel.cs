using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The last page of the Windows import when the scan found no game that is not in the library yet.</summary>
    public class WindowsImportNoGamesFoundViewModel : WizardPageViewModelBase
    {
        public string PageContent => Strings.LabelNoAdditionalWindowsGames;

        public WindowsImportNoGamesFoundViewModel()
        {
            Title = Strings.LabelNoAdditionalGamesWereFound;
            BackType = typeof(WindowsImportCustomOptionsViewModel);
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
