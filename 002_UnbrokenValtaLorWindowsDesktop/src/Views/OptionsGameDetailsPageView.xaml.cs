using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsGameDetailsPageView : UserControl
    {
        public OptionsGameDetailsPageView()
        {
            InitializeComponent();
        }
    }
}
