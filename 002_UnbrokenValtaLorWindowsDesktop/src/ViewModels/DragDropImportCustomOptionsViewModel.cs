using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The options of an import of dropped files: duplicates, manuals and MAME metadata.</summary>
    public class DragDropImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        public bool ImportDuplicates { get; set; }
        public string ImportDuplicatesLabel => Strings.LabelForceImportingDuplicateGames;
        public bool LookForManuals { get; set; } = Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
        public string LookForManualsLabel => Strings.LabelLookForPdfManuals;
        public bool UseMameMetadata { get; set; }
        public string UseMameMetadataLabel => Strings.LabelUseMameMetadata;

        public DragDropImportCustomOptionsViewModel()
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
