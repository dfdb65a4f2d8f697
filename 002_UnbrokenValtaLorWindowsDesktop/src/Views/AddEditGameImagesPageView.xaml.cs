using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameImagesPageView : UserControl
    {
        public AddEditGameImagesPageView()
        {
            InitializeComponent();
        }
    }
}
