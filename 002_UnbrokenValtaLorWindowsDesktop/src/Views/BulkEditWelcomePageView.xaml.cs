using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class BulkEditWelcomePageView : UserControl
    {
        public BulkEditWelcomePageView()
        {
            InitializeComponent();
        }
    }
}
