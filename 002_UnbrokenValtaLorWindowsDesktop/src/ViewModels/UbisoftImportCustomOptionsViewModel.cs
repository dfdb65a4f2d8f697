using Unbroken.ValtaLor.Properties;

#if Desktop
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{

    public class UbisoftImportCustomOptionsViewModel : WizardPageViewModelBase
    {
        private bool m_ImportDuplicates;
        private bool m_LookForManuals;

        public bool ImportDuplicates
        {
            get => m_ImportDuplicates;
            set => m_ImportDuplicates = value;
        }

        public string ImportDuplicatesLabel
        {
            get => Strings.LabelForceImportingDuplicateGames;
        }

        public bool LookForManuals
        {
            get => m_LookForManuals;
            set => m_LookForManuals = value;
        }

        public string LookForManualsLabel
        {
            get => Strings.LabelLookForPdfManuals;
        }

        public UbisoftImportCustomOptionsViewModel()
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
#endif
