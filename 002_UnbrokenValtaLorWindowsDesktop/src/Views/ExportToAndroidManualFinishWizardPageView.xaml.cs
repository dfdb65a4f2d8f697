using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidManualFinishWizardPageView : UserControl
    {
        public ExportToAndroidManualFinishWizardPageView()
        {
            InitializeComponent();
        }
    }
}
