using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsPlatformFilterDetailsPageView : UserControl
    {
        public OptionsPlatformFilterDetailsPageView()
        {
            InitializeComponent();
        }
    }
}
