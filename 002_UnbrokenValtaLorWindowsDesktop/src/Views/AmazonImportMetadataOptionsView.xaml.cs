using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AmazonImportMetadataOptionsView : UserControl
    {
        public AmazonImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
