/*
 * Terminal wizard page shown when no further Steam games are found. It only displays a message,
 * hides the next button and leads back to the image types page.
 */
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class SteamImportNoGamesFoundViewModel : WizardPageViewModelBase
{
    public string PageContent => Strings.LabelNoAdditionalSteamGames;

    public SteamImportNoGamesFoundViewModel()
    {
        Title = Strings.LabelNoAdditionalGamesWereFound;
        BackType = typeof(ImportWizardImageTypesViewModel);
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
