using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameSavesPageView : UserControl
    {
        public AddEditGameSavesPageView()
        {
            InitializeComponent();
        }
    }
}
