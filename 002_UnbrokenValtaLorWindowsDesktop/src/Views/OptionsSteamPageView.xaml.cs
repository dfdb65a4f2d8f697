using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsSteamPageView : UserControl
    {
        public OptionsSteamPageView()
        {
            InitializeComponent();
        }
    }
}
