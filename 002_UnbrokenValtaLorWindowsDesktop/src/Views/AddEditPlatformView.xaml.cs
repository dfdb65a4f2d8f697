using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditPlatformView : Window
    {
        public AddEditPlatformView()
        {
            InitializeComponent();
        }
    }
}
