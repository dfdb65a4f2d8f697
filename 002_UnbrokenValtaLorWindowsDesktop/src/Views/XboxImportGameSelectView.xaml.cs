using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class XboxImportGameSelectView : UserControl
    {
        public XboxImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
