using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsVisualsPageView : UserControl
    {
        public OptionsVisualsPageView()
        {
            InitializeComponent();
        }
    }
}
