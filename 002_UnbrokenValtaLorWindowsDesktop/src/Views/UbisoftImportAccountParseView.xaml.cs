using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class UbisoftImportAccountParseView : UserControl
    {
        public UbisoftImportAccountParseView()
        {
            InitializeComponent();
        }
    }
}
