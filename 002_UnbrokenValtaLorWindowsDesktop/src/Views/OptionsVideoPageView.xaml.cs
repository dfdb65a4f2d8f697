using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsVideoPageView : UserControl
    {
        public OptionsVideoPageView()
        {
            InitializeComponent();
        }
    }
}
