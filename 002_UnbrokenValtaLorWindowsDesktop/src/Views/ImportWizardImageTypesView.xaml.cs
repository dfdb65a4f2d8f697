using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardImageTypesView : UserControl
    {
        public ImportWizardImageTypesView()
        {
            InitializeComponent();
        }
    }
}
