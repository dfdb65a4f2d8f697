using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsGogPageView : UserControl
    {
        public OptionsGogPageView()
        {
            InitializeComponent();
        }
    }
}
