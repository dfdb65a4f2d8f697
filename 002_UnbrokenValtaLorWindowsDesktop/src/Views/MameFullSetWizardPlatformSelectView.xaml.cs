using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardPlatformSelectView : UserControl
    {
        public MameFullSetWizardPlatformSelectView()
        {
            InitializeComponent();
        }
    }
}
