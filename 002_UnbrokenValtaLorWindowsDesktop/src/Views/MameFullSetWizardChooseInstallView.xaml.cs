using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardChooseInstallView : UserControl
    {
        public MameFullSetWizardChooseInstallView()
        {
            InitializeComponent();
        }
    }
}
