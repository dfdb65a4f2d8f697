using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EpicGamesImportParseView : UserControl
    {
        public EpicGamesImportParseView()
        {
            InitializeComponent();
        }
    }
}
