using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditAdditionalAppView : Window
    {
        public AddEditAdditionalAppView()
        {
            InitializeComponent();
        }
    }
}
