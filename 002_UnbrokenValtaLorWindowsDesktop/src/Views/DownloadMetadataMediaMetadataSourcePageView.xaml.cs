using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DownloadMetadataMediaMetadataSourcePageView : UserControl
    {
        public DownloadMetadataMediaMetadataSourcePageView()
        {
            InitializeComponent();
        }
    }
}
