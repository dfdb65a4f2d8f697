using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DownloadPlatformVideosView : Window
    {
        public DownloadPlatformVideosView()
        {
            InitializeComponent();
        }
    }
}
