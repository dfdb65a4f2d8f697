using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ManagePlatformsView : Window
    {
        public ManagePlatformsView()
        {
            InitializeComponent();
        }
    }
}
