using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameRootFolderPageView : UserControl
    {
        public AddEditGameRootFolderPageView()
        {
            InitializeComponent();
        }
    }
}
