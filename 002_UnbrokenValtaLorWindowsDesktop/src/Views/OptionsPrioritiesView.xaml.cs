using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsPrioritiesView : UserControl
    {
        public OptionsPrioritiesView()
        {
            InitializeComponent();
        }
    }
}
