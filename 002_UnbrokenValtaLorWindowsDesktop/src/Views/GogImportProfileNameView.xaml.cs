using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogImportProfileNameView : UserControl
    {
        public GogImportProfileNameView()
        {
            InitializeComponent();
        }
    }
}
