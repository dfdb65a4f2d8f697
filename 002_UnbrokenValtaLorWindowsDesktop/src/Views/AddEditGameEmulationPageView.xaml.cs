using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameEmulationPageView : UserControl
    {
        public AddEditGameEmulationPageView()
        {
            InitializeComponent();
        }
    }
}
