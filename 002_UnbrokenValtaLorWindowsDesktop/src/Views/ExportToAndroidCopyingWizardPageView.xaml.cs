using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidCopyingWizardPageView : UserControl
    {
        public ExportToAndroidCopyingWizardPageView()
        {
            InitializeComponent();
        }
    }
}
