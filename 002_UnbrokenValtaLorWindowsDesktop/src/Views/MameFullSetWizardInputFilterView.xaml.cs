using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardInputFilterView : UserControl
    {
        public MameFullSetWizardInputFilterView()
        {
            InitializeComponent();
        }
    }
}
