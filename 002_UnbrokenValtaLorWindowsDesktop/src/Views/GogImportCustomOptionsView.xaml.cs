using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogImportCustomOptionsView : UserControl
    {
        public GogImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
