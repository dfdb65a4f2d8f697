using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EaImportNoGamesFoundView : UserControl
    {
        public EaImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
