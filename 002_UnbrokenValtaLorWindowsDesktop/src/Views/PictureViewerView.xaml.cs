using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class PictureViewerView : Window
    {
        public PictureViewerView()
        {
            InitializeComponent();
        }
    }
}
