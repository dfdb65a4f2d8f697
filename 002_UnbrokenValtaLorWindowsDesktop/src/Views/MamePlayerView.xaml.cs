using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MamePlayerView : Window
    {
        public MamePlayerView()
        {
            InitializeComponent();
        }
    }
}
