using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardMetadataOptionsView : UserControl
    {
        public MameFullSetWizardMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
