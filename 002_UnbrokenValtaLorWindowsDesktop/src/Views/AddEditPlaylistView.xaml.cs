using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditPlaylistView : Window
    {
        public AddEditPlaylistView()
        {
            InitializeComponent();
        }
    }
}
