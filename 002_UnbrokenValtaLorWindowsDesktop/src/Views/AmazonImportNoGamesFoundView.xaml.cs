using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AmazonImportNoGamesFoundView : UserControl
    {
        public AmazonImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
