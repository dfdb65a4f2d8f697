using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AmazonImportCustomOptionsView : UserControl
    {
        public AmazonImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
