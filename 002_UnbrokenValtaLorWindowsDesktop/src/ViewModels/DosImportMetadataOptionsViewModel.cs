/*
 * Wizard page that asks whether imported DOS games should be matched against a local games
 * database. Its checkbox state starts from the saved import setting, and it adds no checks in
 * Validate.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class DosImportMetadataOptionsViewModel : WizardPageViewModelBase
    {
        private bool _searchLocalDb;

        public bool SearchLocalDb
        {
            get => _searchLocalDb;
            set { _searchLocalDb = value; }
        }

        public string SearchLocalDbLabel => Strings.LabelSearchForGameInfoInGamesDB;

        public DosImportMetadataOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLiketoDownloadMetadata;
            // Reads Root.DataManager.Settings at construction, so that must already be loaded
            // before this page is created.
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
