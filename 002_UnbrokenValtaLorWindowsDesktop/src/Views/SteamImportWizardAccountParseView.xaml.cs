using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamImportWizardAccountParseView : UserControl
    {
        public SteamImportWizardAccountParseView()
        {
            InitializeComponent();
        }
    }
}
