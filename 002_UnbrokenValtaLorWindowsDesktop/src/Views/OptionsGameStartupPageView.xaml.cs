using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsGameStartupPageView : UserControl
    {
        public OptionsGameStartupPageView()
        {
            InitializeComponent();
        }
    }
}
