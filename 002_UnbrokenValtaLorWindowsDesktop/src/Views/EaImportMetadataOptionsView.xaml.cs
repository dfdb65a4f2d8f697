using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EaImportMetadataOptionsView : UserControl
    {
        public EaImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
