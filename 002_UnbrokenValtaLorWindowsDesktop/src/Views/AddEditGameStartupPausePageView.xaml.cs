using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameStartupPausePageView : UserControl
    {
        public AddEditGameStartupPausePageView()
        {
            InitializeComponent();
        }
    }
}
