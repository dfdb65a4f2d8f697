using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidReadyWizardPageView : UserControl
    {
        public ExportToAndroidReadyWizardPageView()
        {
            InitializeComponent();
        }
    }
}
