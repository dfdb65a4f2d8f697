using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DosImportMetadataOptionsView : UserControl
    {
        public DosImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
