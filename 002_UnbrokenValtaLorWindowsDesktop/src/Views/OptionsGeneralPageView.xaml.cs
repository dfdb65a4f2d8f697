using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsGeneralPageView : UserControl
    {
        public OptionsGeneralPageView()
        {
            InitializeComponent();
        }
    }
}
