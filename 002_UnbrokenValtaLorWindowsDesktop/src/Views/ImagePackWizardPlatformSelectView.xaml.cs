using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardPlatformSelectView : UserControl
    {
        public ImagePackWizardPlatformSelectView()
        {
            InitializeComponent();
        }
    }
}
