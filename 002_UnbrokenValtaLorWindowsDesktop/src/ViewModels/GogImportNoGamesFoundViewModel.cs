/*
 * Wizard page with a fixed localized message and title saying no additional games were found, and
 * no input. Its constructor hides the Next button and sets BackType to the custom-options page
 * type.
 */
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogImportNoGamesFoundViewModel : WizardPageViewModelBase
    {
        #region Properties

        public string PageContent
        {
            get { return Strings.LabelNoAdditionalGogGames; }
        }

        #endregion

        #region Constructors

        public GogImportNoGamesFoundViewModel()
        {
            Title = Strings.LabelNoAdditionalGamesWereFound;
            ShowNextButton = false;
            BackType = typeof(GogImportCustomOptionsViewModel);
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
