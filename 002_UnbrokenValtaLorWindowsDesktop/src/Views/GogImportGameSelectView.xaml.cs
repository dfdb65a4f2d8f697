using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogImportGameSelectView : UserControl
    {
        public GogImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
