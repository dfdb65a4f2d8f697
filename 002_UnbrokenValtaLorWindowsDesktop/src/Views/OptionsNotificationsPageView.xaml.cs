using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsNotificationsPageView : UserControl
    {
        public OptionsNotificationsPageView()
        {
            InitializeComponent();
        }
    }
}
