using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class BulkEditConfirmPageView : UserControl
    {
        public BulkEditConfirmPageView()
        {
            InitializeComponent();
        }
    }
}
