using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OriginImportCustomOptionsView : UserControl
    {
        public OriginImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
