using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DragDropImportCustomOptionsView : UserControl
    {
        public DragDropImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
