using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class WindowsImportMetadataOptionsViewModel : WizardPageViewModelBase
    {
        public bool SearchLocalDb { get; set; } = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
        public string SearchLocalDbLabel => Strings.LabelSearchForGameInfoInGamesDB;

        public WindowsImportMetadataOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLiketoDownloadMetadata;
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
