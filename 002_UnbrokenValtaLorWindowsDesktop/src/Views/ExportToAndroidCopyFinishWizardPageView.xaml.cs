using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidCopyFinishWizardPageView : UserControl
    {
        public ExportToAndroidCopyFinishWizardPageView()
        {
            InitializeComponent();
        }
    }
}
