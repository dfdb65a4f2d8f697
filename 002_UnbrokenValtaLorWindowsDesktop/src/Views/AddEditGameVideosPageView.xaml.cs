using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameVideosPageView : UserControl
    {
        public AddEditGameVideosPageView()
        {
            InitializeComponent();
        }
    }
}
