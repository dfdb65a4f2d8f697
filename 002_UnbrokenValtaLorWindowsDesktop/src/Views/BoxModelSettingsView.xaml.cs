using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class BoxModelSettingsView : UserControl
    {
        public BoxModelSettingsView()
        {
            InitializeComponent();
        }
    }
}
