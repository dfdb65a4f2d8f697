using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OriginImportNoGamesFoundView : UserControl
    {
        public OriginImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
