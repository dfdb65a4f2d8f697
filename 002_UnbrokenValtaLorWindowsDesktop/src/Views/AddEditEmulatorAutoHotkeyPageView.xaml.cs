using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditEmulatorAutoHotkeyPageView : UserControl
    {
        public AddEditEmulatorAutoHotkeyPageView()
        {
            InitializeComponent();
        }
    }
}
