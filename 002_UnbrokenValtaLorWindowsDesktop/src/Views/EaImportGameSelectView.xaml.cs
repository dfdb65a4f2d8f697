using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EaImportGameSelectView : UserControl
    {
        public EaImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
