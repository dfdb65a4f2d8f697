/*
 * Dead-end wizard page shown when the Amazon import finds no more games. It shows a message and
 * hides Next, leaving Back as the way out.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;
    
    public class AmazonImportNoGamesFoundViewModel : WizardPageViewModelBase
    {
        #region Constructors

        public AmazonImportNoGamesFoundViewModel()
            : base()
        {
            Title = Strings.LabelNoAdditionalGamesWereFound;

            // Back leads to the custom options page, where the user can change options before
            // trying again.
            BackType = typeof(AmazonImportCustomOptionsViewModel);

            ShowNextButton = false;
        }

        #endregion //Constructors

        #region Properties

        public string PageContent { get { return Strings.LabelNoAdditionalAmazonGames; } }
        #endregion //Properties

        #region Methods

        public override void OnActivated() { }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        /// <summary>
        /// Always passes, since the page has no input to check.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        #endregion //Methods
    }
}
