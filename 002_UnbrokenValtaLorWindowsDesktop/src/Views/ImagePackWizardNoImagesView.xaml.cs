using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardNoImagesView : UserControl
    {
        public ImagePackWizardNoImagesView()
        {
            InitializeComponent();
        }
    }
}
