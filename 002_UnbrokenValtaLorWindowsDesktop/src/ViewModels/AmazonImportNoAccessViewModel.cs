/*
 * Dead-end wizard page shown when the Amazon account cannot be read. It only displays a message,
 * and with Next hidden, Back is the way out.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;
    
    public class AmazonImportNoAccessViewModel : WizardPageViewModelBase
    {
        #region Constructors

        public AmazonImportNoAccessViewModel()
            : base()
        {
            Title = Strings.LabelYourAccountCouldNotBeAccessed;

            // Back goes to the custom options page. Since Next is hidden, this is the only way
            // forward from here.
            BackType = typeof(AmazonImportCustomOptionsViewModel);

            ShowNextButton = false;
        }

        #endregion //Constructors
        
        #region Properties

        public string PageContent { get { return Strings.LabelAmazonGamesImportCannotAccessPageContent; } }
        #endregion //Properties

        #region Methods

        public override void OnActivated() { }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        /// <summary>
        /// Always passes, since the page has nothing for the user to fill in.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        #endregion //Methods
    }
}
