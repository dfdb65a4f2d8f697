using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardMoveFilesView : UserControl
    {
        public ImportWizardMoveFilesView()
        {
            InitializeComponent();
        }
    }
}
