using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsOriginPageView : UserControl
    {
        public OptionsOriginPageView()
        {
            InitializeComponent();
        }
    }
}
