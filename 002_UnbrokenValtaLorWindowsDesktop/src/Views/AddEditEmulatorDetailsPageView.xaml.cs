using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditEmulatorDetailsPageView : UserControl
    {
        public AddEditEmulatorDetailsPageView()
        {
            InitializeComponent();
        }
    }
}
