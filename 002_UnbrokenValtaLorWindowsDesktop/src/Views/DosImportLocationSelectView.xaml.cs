using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DosImportLocationSelectView : UserControl
    {
        public DosImportLocationSelectView()
        {
            InitializeComponent();
        }
    }
}
