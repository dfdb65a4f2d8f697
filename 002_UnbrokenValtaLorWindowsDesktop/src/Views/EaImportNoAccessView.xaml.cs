using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EaImportNoAccessView : UserControl
    {
        public EaImportNoAccessView()
        {
            InitializeComponent();
        }
    }
}
