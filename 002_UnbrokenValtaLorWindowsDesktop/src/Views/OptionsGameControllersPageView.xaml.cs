using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsGameControllersPageView : UserControl
    {
        public OptionsGameControllersPageView()
        {
            InitializeComponent();
        }
    }
}
