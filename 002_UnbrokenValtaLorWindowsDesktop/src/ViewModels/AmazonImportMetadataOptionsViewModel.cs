/*
 * Wizard page asking whether an Amazon import should search the local games database for game
 * metadata, holding that choice as SearchLocalDb.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;
    using Windows.Data;
    
    public class AmazonImportMetadataOptionsViewModel : WizardPageViewModelBase
    {
        #region Constructors

        public AmazonImportMetadataOptionsViewModel()
            : base()
        {
            Title = Strings.LabelWouldYouLiketoDownloadMetadata;

            // Starts from the saved default. AmazonImportGameSelectViewModel.GetTask reads
            // SearchLocalDb into the task, and its SaveImportDefaults writes it back as the new
            // default.
            SearchLocalDb = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
        }

        #endregion //Constructors

        #region Fields

        private bool _SearchLocalDb;

        #endregion //Fields

        #region Properties

        public bool SearchLocalDb { get { return _SearchLocalDb; } set { _SearchLocalDb = value; } }

        public string SearchLocalDbLabel { get { return Strings.LabelSearchForGameInfoInGamesDB; } }
        #endregion //Properties

        #region Methods

        public override void OnActivated() { }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        /// <summary>
        /// The page has only a yes/no choice, so validation always passes.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        #endregion //Methods
    }
}
