using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamImportCannotAccessView : UserControl
    {
        public SteamImportCannotAccessView()
        {
            InitializeComponent();
        }
    }
}
