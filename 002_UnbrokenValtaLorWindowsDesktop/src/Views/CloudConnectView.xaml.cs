using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class CloudConnectView : Window
    {
        public CloudConnectView()
        {
            InitializeComponent();
        }
    }
}
