using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class TextInputWindowView : Window
    {
        public TextInputWindowView()
        {
            InitializeComponent();
        }
    }
}
