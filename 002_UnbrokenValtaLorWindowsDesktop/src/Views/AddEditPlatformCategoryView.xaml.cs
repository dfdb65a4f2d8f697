using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditPlatformCategoryView : Window
    {
        public AddEditPlatformCategoryView()
        {
            InitializeComponent();
        }
    }
}
