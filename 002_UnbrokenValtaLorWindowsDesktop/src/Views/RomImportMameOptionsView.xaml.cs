using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class RomImportMameOptionsView : UserControl
    {
        public RomImportMameOptionsView()
        {
            InitializeComponent();
        }
    }
}
