using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidWelcomeWizardPageView : UserControl
    {
        public ExportToAndroidWelcomeWizardPageView()
        {
            InitializeComponent();
        }
    }
}
