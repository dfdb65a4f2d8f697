/*
 * Wizard page shown when a Steam account cannot be read. It shows fixed text and a button that
 * opens a forum help post. It offers Back to the image types page and no Next button.
 */
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class SteamImportCannotAccessViewModel : WizardPageViewModelBase
    {
        public string PageContent { get { return Properties.Strings.LabelSteamImportCannotAccessPageContent; } }
        /// <summary>
        /// Each read builds a new command that opens the help post.
        /// </summary>
        public ICommand ReferralCommand { get { return new ActionCommand(() => Root.OpenWebLink("https://forums.product.example/topic/28683-finding-your-steam-custom-url/")); } }
        public string ReferralLabel { get { return Properties.Strings.LabelPleaseReferToSteamForumPost; } }

        public SteamImportCannotAccessViewModel()
        {
            this.Title = Properties.Strings.LabelYourAccountCouldNotBeAccessed;
            this.BackType = typeof(ImportWizardImageTypesViewModel);
            this.ShowNextButton = false;
        }

        /// <summary>
        /// The page keeps no state, so activation, cancellation and deactivation do nothing.
        /// </summary>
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
            // Nothing on this page can be invalid.
            return true;
        }
    }
}
