using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EpicGamesImportMetadataOptionsView : UserControl
    {
        public EpicGamesImportMetadataOptionsView()
        {
            InitializeComponent();
        }
    }
}
