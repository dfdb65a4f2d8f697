using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class CleanUpMediaView : Window
    {
        public CleanUpMediaView()
        {
            InitializeComponent();
        }
    }
}
