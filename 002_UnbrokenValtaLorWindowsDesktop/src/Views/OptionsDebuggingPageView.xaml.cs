using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsDebuggingPageView : UserControl
    {
        public OptionsDebuggingPageView()
        {
            InitializeComponent();
        }
    }
}
