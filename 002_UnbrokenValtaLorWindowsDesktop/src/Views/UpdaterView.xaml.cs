using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class UpdaterView : Window
    {
        public UpdaterView()
        {
            InitializeComponent();
        }
    }
}
