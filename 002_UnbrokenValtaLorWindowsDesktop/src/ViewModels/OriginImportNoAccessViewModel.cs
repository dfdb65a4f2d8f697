/*
 * Shows a message that the account could not be accessed. The Next button is hidden, so the user
 * can only go back to the custom options page.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OriginImportNoAccessViewModel : WizardPageViewModelBase
    {
        public string PageContent { get { return Strings.LabelOriginGamesImportCannotAccessPageContent; } }

        public OriginImportNoAccessViewModel()
        {
            Title = Strings.LabelYourAccountCouldNotBeAccessed;
            BackType = typeof (OriginImportCustomOptionsViewModel);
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

        /// <summary>
        /// Always valid; with Next hidden, the page only leads back.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
