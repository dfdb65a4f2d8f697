using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardPreviewView : UserControl
    {
        public ImagePackWizardPreviewView()
        {
            InitializeComponent();
        }
    }
}
