using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsScreenCapturePageView : UserControl
    {
        public OptionsScreenCapturePageView()
        {
            InitializeComponent();
        }
    }
}
