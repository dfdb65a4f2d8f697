using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EaImportAccountParseView : UserControl
    {
        public EaImportAccountParseView()
        {
            InitializeComponent();
        }
    }
}
