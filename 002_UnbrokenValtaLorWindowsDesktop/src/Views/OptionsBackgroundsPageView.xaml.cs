using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsBackgroundsPageView : UserControl
    {
        public OptionsBackgroundsPageView()
        {
            InitializeComponent();
        }
    }
}
