using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardCreationOptionsView : UserControl
    {
        public ImagePackWizardCreationOptionsView()
        {
            InitializeComponent();
        }
    }
}
