using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EpicGamesImportNoGamesFoundView : UserControl
    {
        public EpicGamesImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
