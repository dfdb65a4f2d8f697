using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EpicGamesImportGameSelectView : UserControl
    {
        public EpicGamesImportGameSelectView()
        {
            InitializeComponent();
        }
    }
}
