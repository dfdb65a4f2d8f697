using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class JewelCaseModelSettingsView : UserControl
    {
        public JewelCaseModelSettingsView()
        {
            InitializeComponent();
        }
    }
}
