using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsDialogThemePageView : UserControl
    {
        public OptionsDialogThemePageView()
        {
            InitializeComponent();
        }
    }
}
