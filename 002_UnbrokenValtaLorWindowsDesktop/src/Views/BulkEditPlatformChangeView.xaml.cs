using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class BulkEditPlatformChangeView : UserControl
    {
        public BulkEditPlatformChangeView()
        {
            InitializeComponent();
        }
    }
}
