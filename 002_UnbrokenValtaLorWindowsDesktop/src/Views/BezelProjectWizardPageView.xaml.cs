using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class BezelProjectWizardPageView : UserControl
    {
        public BezelProjectWizardPageView()
        {
            InitializeComponent();
        }
    }
}
