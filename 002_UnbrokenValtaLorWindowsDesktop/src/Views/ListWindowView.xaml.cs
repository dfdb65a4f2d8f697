using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ListWindowView : Window
    {
        public ListWindowView()
        {
            InitializeComponent();
        }
    }
}
