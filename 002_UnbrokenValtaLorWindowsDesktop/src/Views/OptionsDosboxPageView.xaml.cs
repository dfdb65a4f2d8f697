using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsDosboxPageView : UserControl
    {
        public OptionsDosboxPageView()
        {
            InitializeComponent();
        }
    }
}
