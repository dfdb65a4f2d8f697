using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class XboxImportWizardMetadataOptionsView : UserControl
    {
        public XboxImportWizardMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
