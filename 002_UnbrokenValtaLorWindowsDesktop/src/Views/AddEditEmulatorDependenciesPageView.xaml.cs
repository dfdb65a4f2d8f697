using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditEmulatorDependenciesPageView : UserControl
    {
        public AddEditEmulatorDependenciesPageView()
        {
            InitializeComponent();
        }
    }
}
