using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsBlankPageView : UserControl
    {
        public OptionsBlankPageView()
        {
            InitializeComponent();
        }
    }
}
