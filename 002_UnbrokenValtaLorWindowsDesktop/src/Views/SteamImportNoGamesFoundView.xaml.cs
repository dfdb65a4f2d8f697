using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamImportNoGamesFoundView : UserControl
    {
        public SteamImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
