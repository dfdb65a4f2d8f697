using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OriginImportAccountParseView : UserControl
    {
        public OriginImportAccountParseView()
        {
            InitializeComponent();
        }
    }
}
