using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DosImportGameListView : UserControl
    {
        public DosImportGameListView()
        {
            InitializeComponent();
        }
    }
}
