using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsSideBarPageView : UserControl
    {
        public OptionsSideBarPageView()
        {
            InitializeComponent();
        }
    }
}
