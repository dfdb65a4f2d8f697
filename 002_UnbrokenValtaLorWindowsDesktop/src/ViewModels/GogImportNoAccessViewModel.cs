/*
 * Wizard page with a fixed localized message and title about an account that could not be
 * accessed, and no input. Its constructor hides the Next button and sets BackType to the
 * custom-options page type.
 */
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogImportNoAccessViewModel : WizardPageViewModelBase
    {
        #region Properties

        public string PageContent
        {
            get { return Strings.LabelGogImportCannotAccessPageContent; }
        }

        #endregion

        #region Constructors

        public GogImportNoAccessViewModel()
        {
            Title = Strings.LabelYourAccountCouldNotBeAccessed;
            BackType = typeof(GogImportCustomOptionsViewModel);
            ShowNextButton = false;
        }

        #endregion

        #region Methods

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
        /// Always passes, since the page has nothing to check.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        #endregion
    }
}
