/*
 * Holds the two options a user can set for an Origin import, each with a display label taken from
 * the resource strings. ImportDuplicates starts false and is read by the account-parse page to
 * decide whether already-known games are kept. LookForManuals takes its starting value from the
 * import settings. The activation, cancel and deactivation hooks do nothing, and validation always
 * passes.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OriginImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        private bool _ImportDuplicates;
        private bool _LookForManuals;

        public bool ImportDuplicates
        {
            get => _ImportDuplicates;
            set => _ImportDuplicates = value;
        }

        public string ImportDuplicatesLabel => Strings.LabelForceImportingDuplicateGames;

        public bool LookForManuals
        {
            get => _LookForManuals;
            set => _LookForManuals = value;
        }

        public string LookForManualsLabel => Strings.LabelLookForPdfManuals;

        public OriginImportCustomOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLikeToSpecifyAnyCustomOptions;
            // This is read only once, at construction, so a later change to the setting does not
            // reach an existing instance.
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
