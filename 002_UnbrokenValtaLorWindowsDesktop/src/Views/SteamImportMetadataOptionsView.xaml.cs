using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamImportMetadataOptionsView : UserControl
    {
        public SteamImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
