using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MameFullSetWizardGamesListView : UserControl
    {
        public MameFullSetWizardGamesListView()
        {
            InitializeComponent();
        }
    }
}
