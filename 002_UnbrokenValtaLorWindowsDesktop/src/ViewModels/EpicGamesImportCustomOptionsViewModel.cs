/*
 * Holds the custom choices for an Epic Games import wizard page: whether duplicate games are
 * force-imported and whether manuals are looked for. LookForManuals starts from the
 * ImportDefaultLookForPdfFiles setting, while ForceImportDuplicates starts false. The page does
 * nothing on activation, cancel or deactivation, and it always validates.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class EpicGamesImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        private bool _ForceImportDuplicates;
        private bool _LookForManuals;

        public bool ForceImportDuplicates
        {
            get
            {
                return _ForceImportDuplicates;
            }
            set
            {
                _ForceImportDuplicates = value;
            }
        }

        public string ForceImportDuplicatesLabel
        {
            get
            {
                return Strings.LabelForceImportingDuplicateGames;
            }
        }

        public bool LookForManuals
        {
            get
            {
                return _LookForManuals;
            }
            set
            {
                _LookForManuals = value;
            }
        }

        public string LookForManualsLabel
        {
            get
            {
                return Strings.LabelLookForPdfManuals;
            }
        }

        public EpicGamesImportCustomOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLikeToSpecifyAnyCustomOptions;
            // Only the initial value comes from settings; changing the property later does not
            // write back to them.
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

        /// <summary>
        /// Always true, so this page never reports itself invalid, whatever the two options hold.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
