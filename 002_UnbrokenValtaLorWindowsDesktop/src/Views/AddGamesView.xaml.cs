using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddGamesView : Window
    {
        public AddGamesView()
        {
            InitializeComponent();
        }
    }
}
