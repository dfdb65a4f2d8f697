using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class UbisoftImportCustomOptionsView : UserControl
    {
        public UbisoftImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
