/*
 * Wizard page that gathers two import choices as plain bound booleans, each paired with a
 * localized label: whether to prioritize the store's metadata (off by default) and whether to
 * search the local games database (on by default). Its lifecycle hooks are empty and Validate
 * always returns true, so the page never refuses to move on.
 */
using Unbroken.ValtaLor.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GogImportMetadataOptionsViewModel : WizardPageViewModelBase
    {
    
        #region Properties

        public bool PrioritizeGog { get; set; }

        public string PrioritizeGogLabel
        {
            get { return Strings.LabelPrioritizeGogMetadata; }
        }

        /// <summary>
        /// Starts as true, unlike PrioritizeGog, so the local lookup stays on unless the user
        /// clears it.
        /// </summary>
        public bool SearchLocalDb { get; set; } = true;

        public string SearchLocalDbLabel
        {
            get { return Strings.LabelSearchForGameInfoInGamesDB; }
        }

        #endregion

        #region Constructors

        public GogImportMetadataOptionsViewModel()
        {
            Title = Strings.LabelWouldYouLiketoDownloadMetadata;
        }

        #endregion
        
        #region Methods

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

        #endregion
    }
}
