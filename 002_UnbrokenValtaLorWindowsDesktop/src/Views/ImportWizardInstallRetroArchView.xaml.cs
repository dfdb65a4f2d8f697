using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardInstallRetroArchView : UserControl
    {
        public ImportWizardInstallRetroArchView()
        {
            InitializeComponent();
        }
    }
}
