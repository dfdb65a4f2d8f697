/*
 * Wizard page holding two import options: ImportDuplicates, which the parse page reads to decide
 * whether to keep games whose app id the data manager already contains, and LookForManuals,
 * preloaded from the saved import default. The page has no activation, cancel or validation logic
 * of its own.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        public bool ImportDuplicates { get; set; } = false;
        public bool LookForManuals { get; set; }

        public string ImportDuplicatesLabel => Strings.LabelForceImportingDuplicateGames;
        public string LookForManualsLabel => Strings.LabelLookForPdfManuals;

        public GogImportCustomOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLikeToSpecifyAnyCustomOptions;
            LookForManuals = Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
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
