using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AmazonImportNoAccessView : UserControl
    {
        public AmazonImportNoAccessView()
        {
            InitializeComponent();
        }
    }
}
