using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsBackupsPageView : UserControl
    {
        public OptionsBackupsPageView()
        {
            InitializeComponent();
        }
    }
}
