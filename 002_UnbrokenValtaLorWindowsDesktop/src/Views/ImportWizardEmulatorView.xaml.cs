using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardEmulatorView : UserControl
    {
        public ImportWizardEmulatorView()
        {
            InitializeComponent();
        }
    }
}
