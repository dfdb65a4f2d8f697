using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardFilterView : UserControl
    {
        public MameFullSetWizardFilterView()
        {
            InitializeComponent();
        }
    }
}
