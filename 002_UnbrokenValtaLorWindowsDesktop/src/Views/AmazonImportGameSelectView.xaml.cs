using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AmazonImportGameSelectView : UserControl
    {
        public AmazonImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
