using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class UbisoftImportMetadataOptionsView : UserControl
    {
        public UbisoftImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
