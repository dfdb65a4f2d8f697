namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;

    public class EpicGamesImportMetadataOptionsViewModel : WizardPageViewModelBase
    {
        public EpicGamesImportMetadataOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLiketoDownloadMetadata;
            SearchLocalDb = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
        }

        public bool SearchLocalDb { get; set; }

        public string SearchLocalDbLabel => Strings.LabelSearchForGameInfoInGamesDB;

        public bool PrioritizeEpicGamesMetadata { get; set; }

        public string PrioritizeEpicGamesMetadataLabel => Strings.LabelPrioritizeEpicGamesMetadata;

        public override void OnActivated() { }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        public override bool Validate() => true;
    }
}
