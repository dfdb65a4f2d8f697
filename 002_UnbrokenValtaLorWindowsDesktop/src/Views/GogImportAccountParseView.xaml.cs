using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogImportAccountParseView : UserControl
    {
        public GogImportAccountParseView()
        {
            InitializeComponent();
        }
    }
}
