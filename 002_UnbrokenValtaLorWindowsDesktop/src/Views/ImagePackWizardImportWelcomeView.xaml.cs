using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardImportWelcomeView : UserControl
    {
        public ImagePackWizardImportWelcomeView()
        {
            InitializeComponent();
        }
    }
}
