using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class BulkEditFieldSelectPageView : UserControl
    {
        public BulkEditFieldSelectPageView()
        {
            InitializeComponent();
        }
    }
}
