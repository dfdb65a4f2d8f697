using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Create image pack wizard: shown instead of the preview when no game of the chosen platform has an image of the
    /// chosen type and region; Back returns to the options page.
    /// </summary>
    public class ImagePackWizardNoImagesViewModel : WizardTextPageViewModel
    {
        public ImagePackWizardNoImagesViewModel()
            : base(Strings.LabelNoImagesFoundForImagePack, Strings.MessageNoImagesFoundForImagePack)
        {
            ShowNextButton = false;
            NextButtonEnabled = false;
            BackType = typeof(ImagePackWizardCreationOptionsViewModel);
        }
    }
}
