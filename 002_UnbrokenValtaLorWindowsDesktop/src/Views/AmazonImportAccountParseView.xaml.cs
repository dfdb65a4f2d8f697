using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AmazonImportAccountParseView : UserControl
    {
        public AmazonImportAccountParseView()
        {
            InitializeComponent();
        }
    }
}
