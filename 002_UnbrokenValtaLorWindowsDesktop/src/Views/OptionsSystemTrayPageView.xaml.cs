using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsSystemTrayPageView : UserControl
    {
        public OptionsSystemTrayPageView()
        {
            InitializeComponent();
        }
    }
}
