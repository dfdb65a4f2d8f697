using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogImportNoGamesFoundView : UserControl
    {
        public GogImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
