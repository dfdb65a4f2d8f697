using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsFeaturesPageView : UserControl
    {
        public OptionsFeaturesPageView()
        {
            InitializeComponent();
        }
    }
}
