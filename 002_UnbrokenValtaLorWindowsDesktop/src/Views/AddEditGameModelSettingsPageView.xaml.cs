using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameModelSettingsPageView : UserControl
    {
        public AddEditGameModelSettingsPageView()
        {
            InitializeComponent();
            // the 3D box preview that the page's view model redraws (set here: the XAML holds no project types)
            PreviewHost.Child = new FlowModel();
        }
    }
}
