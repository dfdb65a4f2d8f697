using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class BulkEditApplyChangeView : UserControl
    {
        public BulkEditApplyChangeView()
        {
            InitializeComponent();
        }
    }
}
