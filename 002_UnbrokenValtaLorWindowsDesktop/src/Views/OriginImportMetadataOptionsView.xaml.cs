using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OriginImportMetadataOptionsView : UserControl
    {
        public OriginImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
