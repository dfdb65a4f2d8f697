using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidCopyWizardPageView : UserControl
    {
        public ExportToAndroidCopyWizardPageView()
        {
            InitializeComponent();
        }
    }
}
