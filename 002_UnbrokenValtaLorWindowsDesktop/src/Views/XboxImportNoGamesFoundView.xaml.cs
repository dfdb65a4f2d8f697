using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class XboxImportNoGamesFoundView : UserControl
    {
        public XboxImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
