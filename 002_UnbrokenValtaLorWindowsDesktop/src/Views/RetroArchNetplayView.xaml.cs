using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class RetroArchNetplayView : Window
    {
        public RetroArchNetplayView()
        {
            InitializeComponent();
        }
    }
}
