using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardPlatformSelectView : UserControl
    {
        public ImportWizardPlatformSelectView()
        {
            InitializeComponent();
        }
    }
}
