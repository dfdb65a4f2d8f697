using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardRomLocationView : UserControl
    {
        public MameFullSetWizardRomLocationView()
        {
            InitializeComponent();
        }
    }
}
