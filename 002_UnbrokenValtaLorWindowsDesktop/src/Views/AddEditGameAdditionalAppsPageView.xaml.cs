using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameAdditionalAppsPageView : UserControl
    {
        public AddEditGameAdditionalAppsPageView()
        {
            InitializeComponent();
        }
    }
}
