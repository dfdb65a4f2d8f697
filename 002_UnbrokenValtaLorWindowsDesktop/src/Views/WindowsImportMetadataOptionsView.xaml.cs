using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class WindowsImportMetadataOptionsView : UserControl
    {
        public WindowsImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
