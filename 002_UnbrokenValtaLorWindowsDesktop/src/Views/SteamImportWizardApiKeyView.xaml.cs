using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamImportWizardApiKeyView : UserControl
    {
        public SteamImportWizardApiKeyView()
        {
            InitializeComponent();
        }
    }
}
