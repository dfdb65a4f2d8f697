using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsBoxesSpacingPageView : UserControl
    {
        public OptionsBoxesSpacingPageView()
        {
            InitializeComponent();
        }
    }
}
