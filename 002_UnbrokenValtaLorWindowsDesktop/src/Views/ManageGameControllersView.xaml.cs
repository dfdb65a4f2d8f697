using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ManageGameControllersView : Window
    {
        public ManageGameControllersView()
        {
            InitializeComponent();
        }
    }
}
