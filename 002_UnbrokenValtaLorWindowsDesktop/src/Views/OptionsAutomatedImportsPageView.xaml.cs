using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsAutomatedImportsPageView : UserControl
    {
        public OptionsAutomatedImportsPageView()
        {
            InitializeComponent();
        }
    }
}
