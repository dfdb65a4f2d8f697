using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameAlternateNamePageView : UserControl
    {
        public AddEditGameAlternateNamePageView()
        {
            InitializeComponent();
        }
    }
}
