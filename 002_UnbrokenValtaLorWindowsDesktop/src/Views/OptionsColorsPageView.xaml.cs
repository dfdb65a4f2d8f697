using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsColorsPageView : UserControl
    {
        public OptionsColorsPageView()
        {
            InitializeComponent();
        }
    }
}
