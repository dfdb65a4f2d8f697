using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsSearchPageView : UserControl
    {
        public OptionsSearchPageView()
        {
            InitializeComponent();
        }
    }
}
