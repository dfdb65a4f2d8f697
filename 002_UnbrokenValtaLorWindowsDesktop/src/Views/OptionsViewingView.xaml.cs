using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsViewingView : UserControl
    {
        public OptionsViewingView()
        {
            InitializeComponent();
        }
    }
}
