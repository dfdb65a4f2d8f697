using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DownloadMetadataMediaModeSelectPageView : UserControl
    {
        public DownloadMetadataMediaModeSelectPageView()
        {
            InitializeComponent();
        }
    }
}
