using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsMamePageView : UserControl
    {
        public OptionsMamePageView()
        {
            InitializeComponent();
        }
    }
}
