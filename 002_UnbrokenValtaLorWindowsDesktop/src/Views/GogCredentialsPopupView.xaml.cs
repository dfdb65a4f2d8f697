using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GogCredentialsPopupView : Window
    {
        public GogCredentialsPopupView()
        {
            InitializeComponent();
        }
    }
}
