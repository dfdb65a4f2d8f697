using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsObsPageView : UserControl
    {
        public OptionsObsPageView()
        {
            InitializeComponent();
        }
    }
}
