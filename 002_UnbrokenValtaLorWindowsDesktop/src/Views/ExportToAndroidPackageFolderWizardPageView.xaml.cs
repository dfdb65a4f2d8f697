using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidPackageFolderWizardPageView : UserControl
    {
        public ExportToAndroidPackageFolderWizardPageView()
        {
            InitializeComponent();
        }
    }
}
