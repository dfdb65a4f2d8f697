using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The metadata options of a ROM import: search the games database for the games' info, and take the titles from the files' folder names.</summary>
    public class RomImportMetadataOptionsViewModel : WizardPageViewModelBase
    {
        public bool SearchLocalDb { get; set; } = Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
        public string SearchLocalDbLabel => Strings.LabelSearchForGameInfoInGamesDB;
        public bool UseFolderNames { get; set; }
        public string UseFolderNamesLabel => Strings.LabelUseFolderNamesForGameTitles;

        public RomImportMetadataOptionsViewModel(bool useFolderNames)
        {
            Title = Strings.LabelWouldYouLiketoDownloadMetadata;
            UseFolderNames = useFolderNames;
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
