using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The first page of the import image pack wizard.</summary>
    public class ImagePackWizardImportWelcomeViewModel : WizardTextPageViewModel
    {
        public ImagePackWizardImportWelcomeViewModel()
            : base(Strings.LabelImportImagePackWizard, Strings.MessageImportImagePackWizardWelcome)
        {
        }
    }
}
