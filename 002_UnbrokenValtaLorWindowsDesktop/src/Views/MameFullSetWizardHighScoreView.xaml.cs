using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardHighScoreView : UserControl
    {
        public MameFullSetWizardHighScoreView()
        {
            InitializeComponent();
        }
    }
}
