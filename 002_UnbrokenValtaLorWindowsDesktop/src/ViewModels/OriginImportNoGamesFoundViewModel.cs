/*
 * Shows a message that no further games were found. The Next button is hidden, so the only way
 * onward is back to the custom options page.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OriginImportNoGamesFoundViewModel : WizardPageViewModelBase
    {
        public string PageContent { get { return Strings.LabelNoAdditionalOriginGames; } }

        public OriginImportNoGamesFoundViewModel()
        {
            Title = Strings.LabelNoAdditionalGamesWereFound;
            ShowNextButton = false;
            BackType = typeof (OriginImportCustomOptionsViewModel);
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

        /// <summary>
        /// Always valid; nothing on this page can be entered or changed.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
