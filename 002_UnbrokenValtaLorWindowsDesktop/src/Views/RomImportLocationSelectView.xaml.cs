using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class RomImportLocationSelectView : UserControl
    {
        public RomImportLocationSelectView()
        {
            InitializeComponent();
        }
    }
}
