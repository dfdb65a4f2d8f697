using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DragDropGameSelectView : UserControl
    {
        public DragDropGameSelectView()
        {
            InitializeComponent();
        }
    }
}
