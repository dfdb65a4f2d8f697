using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class UbisoftImportNoGamesFoundView : UserControl
    {
        public UbisoftImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
