using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogImportMetadataOptionsView : UserControl
    {
        public GogImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
