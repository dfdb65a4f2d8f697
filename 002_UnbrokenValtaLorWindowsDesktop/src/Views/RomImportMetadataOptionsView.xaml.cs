using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class RomImportMetadataOptionsView : UserControl
    {
        public RomImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
