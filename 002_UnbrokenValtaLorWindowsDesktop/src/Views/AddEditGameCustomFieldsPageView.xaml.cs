using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameCustomFieldsPageView : UserControl
    {
        public AddEditGameCustomFieldsPageView()
        {
            InitializeComponent();
        }
    }
}
