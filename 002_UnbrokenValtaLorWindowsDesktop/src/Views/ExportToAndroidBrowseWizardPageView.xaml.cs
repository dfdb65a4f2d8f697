using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidBrowseWizardPageView : UserControl
    {
        public ExportToAndroidBrowseWizardPageView()
        {
            InitializeComponent();
        }
    }
}
