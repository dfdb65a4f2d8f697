using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditEmulatorPauseScreenPageView : UserControl
    {
        public AddEditEmulatorPauseScreenPageView()
        {
            InitializeComponent();
        }
    }
}
