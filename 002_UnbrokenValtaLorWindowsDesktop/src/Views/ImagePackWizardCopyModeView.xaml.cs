using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardCopyModeView : UserControl
    {
        public ImagePackWizardCopyModeView()
        {
            InitializeComponent();
        }
    }
}
