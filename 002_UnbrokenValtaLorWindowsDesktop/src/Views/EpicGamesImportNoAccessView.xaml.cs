using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EpicGamesImportNoAccessView : UserControl
    {
        public EpicGamesImportNoAccessView()
        {
            InitializeComponent();
        }
    }
}
