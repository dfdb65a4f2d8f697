using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class SteamCredentialsPopupView : Window
    {
        public SteamCredentialsPopupView()
        {
            InitializeComponent();
        }
    }
}
