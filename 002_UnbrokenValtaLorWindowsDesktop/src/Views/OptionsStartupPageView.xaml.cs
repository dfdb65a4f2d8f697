using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsStartupPageView : UserControl
    {
        public OptionsStartupPageView()
        {
            InitializeComponent();
        }
    }
}
