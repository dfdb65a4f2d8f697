using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ManageEmulatorsView : Window
    {
        public ManageEmulatorsView()
        {
            InitializeComponent();
        }
    }
}
