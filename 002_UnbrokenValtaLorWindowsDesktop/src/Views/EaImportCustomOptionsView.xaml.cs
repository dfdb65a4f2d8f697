using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EaImportCustomOptionsView : UserControl
    {
        public EaImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
