using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DownloadMetadataMediaReadyPageView : UserControl
    {
        public DownloadMetadataMediaReadyPageView()
        {
            InitializeComponent();
        }
    }
}
