using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsEpicGamesPageView : UserControl
    {
        public OptionsEpicGamesPageView()
        {
            InitializeComponent();
        }
    }
}
