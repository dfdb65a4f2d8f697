using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameMetadataPageView : UserControl
    {
        public AddEditGameMetadataPageView()
        {
            InitializeComponent();
        }
    }
}
