using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardInstallEmulatorView : UserControl
    {
        public ImportWizardInstallEmulatorView()
        {
            InitializeComponent();
        }
    }
}
