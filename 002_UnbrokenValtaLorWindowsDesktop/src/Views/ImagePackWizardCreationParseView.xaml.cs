using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardCreationParseView : UserControl
    {
        public ImagePackWizardCreationParseView()
        {
            InitializeComponent();
        }
    }
}
