using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DvdCaseModelSettingsView : UserControl
    {
        public DvdCaseModelSettingsView()
        {
            InitializeComponent();
        }
    }
}
