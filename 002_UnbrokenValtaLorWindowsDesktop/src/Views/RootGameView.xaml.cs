using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class RootGameView : Window
    {
        public RootGameView()
        {
            InitializeComponent();
        }
    }
}
