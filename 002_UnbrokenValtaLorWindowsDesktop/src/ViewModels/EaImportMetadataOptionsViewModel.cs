/*
 * Holds the metadata choices of the EA import wizard that the game select page reads when it
 * builds the task. SearchLocalDb starts from the saved import default and PrioritizeOrigin starts
 * false.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class EaImportMetadataOptionsViewModel : WizardPageViewModelBase {
        private bool m_SearchLocalDb = true;

        public bool PrioritizeOrigin { get; set; }

        public string PrioritizeOriginLabel => Properties.Strings.LabelPrioritizeEaMetadata;

        public bool SearchLocalDb
        {
            get { return m_SearchLocalDb; }
            set { m_SearchLocalDb = value; }
        }

        public string SearchLocalDbLabel => Properties.Strings.LabelSearchForGameInfoInGamesDB;

        public EaImportMetadataOptionsViewModel()
        {
            Title = Properties.Strings.LabelWouldYouLiketoDownloadMetadata;
            // Replaces the field initializer's true with the saved setting.
            SearchLocalDb = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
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

        public override bool Validate() => true;
    }
}
