using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidCreatePackageWizardPageView : UserControl
    {
        public ExportToAndroidCreatePackageWizardPageView()
        {
            InitializeComponent();
        }
    }
}
