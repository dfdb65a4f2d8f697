using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidPlatformsWizardPageView : UserControl
    {
        public ExportToAndroidPlatformsWizardPageView()
        {
            InitializeComponent();
        }
    }
}
