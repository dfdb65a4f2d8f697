using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsRegionPrioritiesView : UserControl
    {
        public OptionsRegionPrioritiesView()
        {
            InitializeComponent();
        }
    }
}
