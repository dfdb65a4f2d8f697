using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DragDropImportModeSelectView : UserControl
    {
        public DragDropImportModeSelectView()
        {
            InitializeComponent();
        }
    }
}
