/*
 * Dead-end wizard page shown when no additional Xbox games are found: it hides Next, so Back to
 * the custom options page is the only way on.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class XboxImportNoGamesFoundViewModel
        : WizardPageViewModelBase
    {
        #region Constructors And Destructors

        public XboxImportNoGamesFoundViewModel()
        {
            Title = Strings.LabelNoAdditionalGamesWereFound;
            BackType = typeof( XboxImportCustomOptionsViewModel );
            ShowNextButton = false;
        }

        #endregion

        public string PageContent => Strings.LabelNoAdditionalXboxGames;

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
