using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class CheckboxDialogView : Window
    {
        public CheckboxDialogView()
        {
            InitializeComponent();
        }
    }
}
