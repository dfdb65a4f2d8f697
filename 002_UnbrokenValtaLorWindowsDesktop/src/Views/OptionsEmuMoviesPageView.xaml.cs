using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsEmuMoviesPageView : UserControl
    {
        public OptionsEmuMoviesPageView()
        {
            InitializeComponent();
        }
    }
}
