using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImagePackWizardParsePathView : UserControl
    {
        public ImagePackWizardParsePathView()
        {
            InitializeComponent();
        }
    }
}
