using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class ExportToAndroidGamesWizardPageView : UserControl
    {
        public ExportToAndroidGamesWizardPageView()
        {
            InitializeComponent();
        }
    }
}
