using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ProgressDialogView : Window
    {
        public ProgressDialogView()
        {
            InitializeComponent();
        }
    }
}
