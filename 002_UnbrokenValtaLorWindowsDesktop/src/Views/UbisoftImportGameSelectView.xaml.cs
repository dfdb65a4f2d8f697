using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class UbisoftImportGameSelectView : UserControl
    {
        public UbisoftImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
