using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameScummVmPageView : UserControl
    {
        public AddEditGameScummVmPageView()
        {
            InitializeComponent();
        }
    }
}
