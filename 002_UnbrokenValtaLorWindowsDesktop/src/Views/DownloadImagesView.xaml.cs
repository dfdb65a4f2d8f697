namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class DownloadImagesView
    {
        public DownloadImagesView()
        {
            InitializeComponent();
        }
    }
}
