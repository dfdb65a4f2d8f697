using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsFontPageView : UserControl
    {
        public OptionsFontPageView()
        {
            InitializeComponent();
        }
    }
}
