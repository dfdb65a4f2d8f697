using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamImportGameSelectView : UserControl
    {
        public SteamImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
