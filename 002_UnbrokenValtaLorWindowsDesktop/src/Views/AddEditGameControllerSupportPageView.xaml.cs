using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameControllerSupportPageView : UserControl
    {
        public AddEditGameControllerSupportPageView()
        {
            InitializeComponent();
        }
    }
}
