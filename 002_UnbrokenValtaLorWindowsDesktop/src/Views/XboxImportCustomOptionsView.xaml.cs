using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class XboxImportCustomOptionsView : UserControl
    {
        public XboxImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
