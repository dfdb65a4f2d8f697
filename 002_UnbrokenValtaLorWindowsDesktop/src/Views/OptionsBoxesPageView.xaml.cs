using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsBoxesPageView : UserControl
    {
        public OptionsBoxesPageView()
        {
            InitializeComponent();
        }
    }
}
