using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class XboxImportNoAccessView : UserControl
    {
        public XboxImportNoAccessView()
        {
            InitializeComponent();
        }
    }
}
