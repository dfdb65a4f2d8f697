/*
 * Dead-end wizard page shown when the Xbox account cannot be accessed: it hides Next, so Back to
 * the custom options page is the only way on.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class XboxImportNoAccessViewModel
        : WizardPageViewModelBase
    {
        #region Constructors And Destructors

        public XboxImportNoAccessViewModel()
        {
            Title = Strings.LabelYourAccountCouldNotBeAccessed;
            BackType = typeof( XboxImportCustomOptionsViewModel );
            ShowNextButton = false;
        }

        #endregion

        public string PageContent => Strings.LabelXboxImportCannotAccessPageContent;

        #region Events

        /// <summary>
        /// Activation, cancellation and deactivation need no work, since the page holds no state.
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

        /// <summary>
        /// There is no input, so the page is always valid.
        /// </summary>
        public override bool Validate() => true;

        #endregion
    }
}
