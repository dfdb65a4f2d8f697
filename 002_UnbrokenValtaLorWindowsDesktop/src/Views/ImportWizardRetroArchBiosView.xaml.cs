using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardRetroArchBiosView : UserControl
    {
        public ImportWizardRetroArchBiosView()
        {
            InitializeComponent();
        }
    }
}
