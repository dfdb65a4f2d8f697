using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ImportWizardEmuMoviesView : UserControl
    {
        public ImportWizardEmuMoviesView()
        {
            InitializeComponent();
        }
    }
}
