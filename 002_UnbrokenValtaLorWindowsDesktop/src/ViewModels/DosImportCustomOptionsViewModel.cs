using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The MS-DOS import's own options: duplicates, manuals, set-up and DOSBox files, CD mounting, folder names.</summary>
    public class DosImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        public bool ImportDuplicates { get; set; }
        public string ImportDuplicatesLabel => Strings.LabelForceImportingDuplicateGames;
        public bool LookForManuals { get; set; } = Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
        public string LookForManualsLabel => Strings.LabelLookForPdfManuals;
        public bool LookForSetups { get; set; } = Root.DataManager.Settings.ImportDefaultLookForGameSetupFiles;
        public string LookForSetupsLabel => Strings.LabelLookForGameSetupFiles;
        public bool LookForConfigurations { get; set; } = Root.DataManager.Settings.ImportDefaultLookForDosBoxConfFiles;
        public string LookForConfigurationsLabel => Strings.LabelLookForDosBoxConfigurationFiles;
        public bool AutomaticallyMountCDs { get; set; } = Root.DataManager.Settings.ImportDefaultAutomaticallyMount;
        public string AutomaticallyMountCDsLabel => Strings.LabelAutomaticallyMountCdImages;
        public bool RenameGameFolders { get; set; } = Root.DataManager.Settings.ImportDefaultRenameGameFolders;
        public string RenameGameFoldersLabel => Strings.LabelRenameGameFoldersToGameTitles;

        public DosImportCustomOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLikeToSpecifyAnyCustomOptions;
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
