using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidMediaWizardPageView : UserControl
    {
        public ExportToAndroidMediaWizardPageView()
        {
            InitializeComponent();
        }
    }
}
