using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameDosBoxPageView : UserControl
    {
        public AddEditGameDosBoxPageView()
        {
            InitializeComponent();
        }
    }
}
