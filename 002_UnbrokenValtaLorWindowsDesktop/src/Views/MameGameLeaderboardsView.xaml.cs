using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameGameLeaderboardsView : Window
    {
        public MameGameLeaderboardsView()
        {
            InitializeComponent();
        }
    }
}
