using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class WindowsImportGameListView : UserControl
    {
        public WindowsImportGameListView()
        {
            InitializeComponent();
        }
    }
}
