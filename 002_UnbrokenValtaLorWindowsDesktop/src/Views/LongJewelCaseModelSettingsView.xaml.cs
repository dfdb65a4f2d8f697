using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class LongJewelCaseModelSettingsView : UserControl
    {
        public LongJewelCaseModelSettingsView()
        {
            InitializeComponent();
        }
    }
}
