using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class WizardTextPageView : UserControl
    {
        public WizardTextPageView()
        {
            InitializeComponent();
        }
    }
}
