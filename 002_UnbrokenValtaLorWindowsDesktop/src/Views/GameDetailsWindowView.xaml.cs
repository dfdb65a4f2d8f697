using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GameDetailsWindowView : Window
    {
        public GameDetailsWindowView()
        {
            InitializeComponent();
        }
    }
}
