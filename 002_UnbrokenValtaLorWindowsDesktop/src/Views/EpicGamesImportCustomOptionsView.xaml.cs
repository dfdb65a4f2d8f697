using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EpicGamesImportCustomOptionsView : UserControl
    {
        public EpicGamesImportCustomOptionsView()
        {
            InitializeComponent();
        }
    }
}
