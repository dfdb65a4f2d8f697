using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardEmulatorView : UserControl
    {
        public MameFullSetWizardEmulatorView()
        {
            InitializeComponent();
        }
    }
}
