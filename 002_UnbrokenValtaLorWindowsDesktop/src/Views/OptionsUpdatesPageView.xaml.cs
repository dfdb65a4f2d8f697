using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsUpdatesPageView : UserControl
    {
        public OptionsUpdatesPageView()
        {
            InitializeComponent();
        }
    }
}
