using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class WindowsImportNoGamesFoundView : UserControl
    {
        public WindowsImportNoGamesFoundView()
        {
            InitializeComponent();
        }
    }
}
