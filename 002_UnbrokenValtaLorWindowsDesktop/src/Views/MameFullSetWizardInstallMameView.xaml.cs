using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardInstallMameView : UserControl
    {
        public MameFullSetWizardInstallMameView()
        {
            InitializeComponent();
        }
    }
}
