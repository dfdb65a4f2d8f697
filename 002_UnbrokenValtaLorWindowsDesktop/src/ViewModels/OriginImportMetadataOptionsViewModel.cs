/*
 * Holds the metadata choices that the game-select page reads when building the task and when
 * saving defaults.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OriginImportMetadataOptionsViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// The local database search starts from the saved default set in the constructor, while
        /// Origin priority always starts false and is not loaded from settings. Neither setter
        /// raises change notification.
        /// </summary>
        private bool m_SearchLocalDb = true;
        private bool m_PrioritizeOrigin;

        public bool PrioritizeOrigin
        {
            get { return m_PrioritizeOrigin; }
            set { m_PrioritizeOrigin = value; }
        }

        public string PrioritizeOriginLabel { get { return Strings.LabelPrioritizeOriginMetadata; } }

        public bool SearchLocalDb
        {
            get { return m_SearchLocalDb; }
            set { m_SearchLocalDb = value; }
        }

        public string SearchLocalDbLabel { get { return Strings.LabelSearchForGameInfoInGamesDB; } }

        public OriginImportMetadataOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLiketoDownloadMetadata;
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

        public override bool Validate()
        {
            return true;
        }
    }
}
