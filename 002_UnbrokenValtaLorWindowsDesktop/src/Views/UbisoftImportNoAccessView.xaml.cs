using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class UbisoftImportNoAccessView : UserControl
    {
        public UbisoftImportNoAccessView()
        {
            InitializeComponent();
        }
    }
}
