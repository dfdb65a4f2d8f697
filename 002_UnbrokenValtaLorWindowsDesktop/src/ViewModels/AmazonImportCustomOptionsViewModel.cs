/*
 * A wizard page that holds the duplicate-import option, which the Amazon parse page reads by type
 * from the same wizard. Its lifecycle hooks do nothing.
 */
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AmazonImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Defaults to false, so games already stored are skipped unless the user sets it.
        /// </summary>
        public bool ImportDuplicates { get; set; }

        public string ImportDuplicatesLabel => Strings.LabelForceImportingDuplicateGames;

        public AmazonImportCustomOptionsViewModel()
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

        public override bool Validate()
        {
            // Always valid, so this page never blocks moving forward.
            return true;
        }
    }
}
