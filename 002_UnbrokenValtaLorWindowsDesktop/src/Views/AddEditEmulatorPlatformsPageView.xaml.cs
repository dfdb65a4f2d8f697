using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditEmulatorPlatformsPageView : UserControl
    {
        public AddEditEmulatorPlatformsPageView()
        {
            InitializeComponent();
        }
    }
}
