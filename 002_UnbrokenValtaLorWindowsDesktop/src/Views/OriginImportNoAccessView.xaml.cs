using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OriginImportNoAccessView : UserControl
    {
        public OriginImportNoAccessView()
        {
            InitializeComponent();
        }
    }
}
