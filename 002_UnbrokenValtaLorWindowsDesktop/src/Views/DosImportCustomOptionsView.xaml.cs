using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DosImportCustomOptionsView : UserControl
    {
        public DosImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
