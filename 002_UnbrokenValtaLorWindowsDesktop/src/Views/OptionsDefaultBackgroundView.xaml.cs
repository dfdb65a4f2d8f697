using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsDefaultBackgroundView : UserControl
    {
        public OptionsDefaultBackgroundView()
        {
            InitializeComponent();
        }
    }
}
