using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class WindowsImportCustomOptionsView : UserControl
    {
        public WindowsImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
