using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ManageStorefrontsView : Window
    {
        public ManageStorefrontsView()
        {
            InitializeComponent();
        }
    }
}
