using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameLaunchingPageView : UserControl
    {
        public AddEditGameLaunchingPageView()
        {
            InitializeComponent();
        }
    }
}
