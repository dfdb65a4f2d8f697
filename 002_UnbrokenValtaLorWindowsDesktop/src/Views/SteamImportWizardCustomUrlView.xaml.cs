using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamImportWizardCustomUrlView : UserControl
    {
        public SteamImportWizardCustomUrlView()
        {
            InitializeComponent();
        }
    }
}
