using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogImportNoAccessView : UserControl
    {
        public GogImportNoAccessView()
        {
            InitializeComponent();
        }
    }
}
