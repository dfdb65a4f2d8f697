using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameView : Window
    {
        public AddEditGameView()
        {
            InitializeComponent();
        }
    }
}
