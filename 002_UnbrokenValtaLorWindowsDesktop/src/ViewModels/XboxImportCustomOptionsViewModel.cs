/*
 * Holds a wizard page's two on/off import options, forcing duplicate games to import and forcing a
 * new login, together with their display labels and page title.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class XboxImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        private bool _ImportDuplicates;

        /// <summary>
        /// Unlike the working overlay's properties, these setters raise no change notification, so
        /// a value set from code is not pushed to a bound view.
        /// </summary>
        public bool ImportDuplicates
        {
            get => _ImportDuplicates;
            set => _ImportDuplicates = value;
        }

        public string ImportDuplicatesLabel => Unbroken.ValtaLor.Properties.Strings.LabelForceImportingDuplicateGames;

        private bool _ForceNewLogin;
        public bool ForceNewLogin
        {
            get => _ForceNewLogin;
            set => _ForceNewLogin = value;
        }

        public string ForceNewLoginLabel => Unbroken.ValtaLor.Properties.Strings.LabelForceNewLoginAttempt;

        public XboxImportCustomOptionsViewModel()
        {
            Title = Unbroken.ValtaLor.Properties.Strings.LabelWouldYouLikeToSpecifyAnyCustomOptions;
        }

        /// <summary>
        /// The page keeps no state beyond its two flags, so its lifecycle hooks do nothing, and
        /// Validate accepts every combination of settings.
        /// </summary>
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
