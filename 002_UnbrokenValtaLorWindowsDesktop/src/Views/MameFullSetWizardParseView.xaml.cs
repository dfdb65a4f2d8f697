using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardParseView : UserControl
    {
        public MameFullSetWizardParseView()
        {
            InitializeComponent();
        }
    }
}
