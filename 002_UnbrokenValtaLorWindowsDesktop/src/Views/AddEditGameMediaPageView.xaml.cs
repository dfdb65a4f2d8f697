using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameMediaPageView : UserControl
    {
        public AddEditGameMediaPageView()
        {
            InitializeComponent();
        }
    }
}
