using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditEmulatorView : Window
    {
        public AddEditEmulatorView()
        {
            InitializeComponent();
        }
    }
}
