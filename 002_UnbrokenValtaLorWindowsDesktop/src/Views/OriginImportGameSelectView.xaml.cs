using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OriginImportGameSelectView : UserControl
    {
        public OriginImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
