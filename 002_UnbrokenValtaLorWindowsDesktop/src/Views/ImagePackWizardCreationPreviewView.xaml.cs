using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardCreationPreviewView : UserControl
    {
        public ImagePackWizardCreationPreviewView()
        {
            InitializeComponent();
        }
    }
}
