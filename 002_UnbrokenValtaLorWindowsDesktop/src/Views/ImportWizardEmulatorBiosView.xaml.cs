using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardEmulatorBiosView : UserControl
    {
        public ImportWizardEmulatorBiosView()
        {
            InitializeComponent();
        }
    }
}
